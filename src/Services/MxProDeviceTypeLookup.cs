/*
 * Turns a protocol, series type and device ID triple into a display definition by looking up a
 * colon-joined string key such as "0:5:258" in a dictionary built once, when the type is first
 * used. BuildDefinitions fills the dictionary from the generated catalogue and then from explicit
 * entries, which replace any catalogue entry with the same key. A triple with no entry gets a
 * placeholder, built on each call from the protocol name table.
 */
using System.Collections.Generic;

namespace BelvoTec.Studio.Services;

/// <summary>
/// Represents a single MxPro Device Type Configuration definition.
/// </summary>
public sealed record MxProDeviceTypeDefinition(
    int ProtocolId,
    int SeriesType,
    int DeviceId,
    string ProtocolName,
    string DeviceTypeName,
    string Category
);

/// <summary>
/// Provides a lookup table for decoding FireClass / MxPro Device Type Configuration telegrams.
/// The lookup is keyed by the combination of Protocol ID, Series Type, and Device ID.
/// </summary>
public static class MxProDeviceTypeLookup
{
    /// <summary>
    /// A static readonly field is initialized once per type, so the table is built on first access;
    /// an exception from the catalogue would surface as a TypeInitializationException on every
    /// later use.
    /// </summary>
    private static readonly Dictionary<string, MxProDeviceTypeDefinition> Definitions = BuildDefinitions();

    private static Dictionary<string, MxProDeviceTypeDefinition> BuildDefinitions()
    {
        var dict = new Dictionary<string, MxProDeviceTypeDefinition>();

        // Runs first so the indexer assignments below override any catalogue entry with the same
        // key, and add the key if the catalogue lacks it.
        MxProGeneratedDeviceCatalogue.AddAll(dict);

        // Legacy MxPro labels kept where available.
        dict["0:0:43"] = new MxProDeviceTypeDefinition(0, 0, 43, "Apollo", "Apollo Sounder", "Sounder");
        // Each key must repeat the record's three numbers in protocol:series:device order, because
        // lookups match only on the key string, never on the record fields.
        dict["0:1:79"] = new MxProDeviceTypeDefinition(0, 1, 79, "Apollo", "Damper Interface", "Interface");
        dict["0:1:110"] = new MxProDeviceTypeDefinition(0, 1, 110, "Apollo", "4-20mA Interface", "Interface");
        dict["0:2:142"] = new MxProDeviceTypeDefinition(0, 2, 142, "Apollo", "CO Sounder Base", "Sounder");
        dict["0:5:257"] = new MxProDeviceTypeDefinition(0, 5, 257, "Apollo", "Soteria Call Point W/ Iso", "MCP");
        dict["0:5:258"] = new MxProDeviceTypeDefinition(0, 5, 258, "Apollo", "Soteria Optical Smoke", "Detector");
        dict["0:5:266"] = new MxProDeviceTypeDefinition(0, 5, 266, "Apollo", "Soteria Optical Smoke W/ Iso", "Detector");
        dict["0:5:274"] = new MxProDeviceTypeDefinition(0, 5, 274, "Apollo", "Soteria Multi Sensor", "Detector");
        dict["0:5:290"] = new MxProDeviceTypeDefinition(0, 5, 290, "Apollo", "Soteria Multi Sensor W/ Iso", "Detector");
        dict["0:5:306"] = new MxProDeviceTypeDefinition(0, 5, 306, "Apollo", "Soteria Heat", "Detector");
        dict["0:5:314"] = new MxProDeviceTypeDefinition(0, 5, 314, "Apollo", "Soteria Heat W/ Iso", "Detector");
        dict["0:5:322"] = new MxProDeviceTypeDefinition(0, 5, 322, "Apollo", "Soteria Switch Monitor", "Interface");
        dict["0:5:323"] = new MxProDeviceTypeDefinition(0, 5, 323, "Apollo", "Soteria I/O Unit", "Interface");
        dict["0:5:324"] = new MxProDeviceTypeDefinition(0, 5, 324, "Apollo", "Soteria Mains I/O Unit", "Interface");
        dict["0:5:325"] = new MxProDeviceTypeDefinition(0, 5, 325, "Apollo", "Soteria Twin I/O Unit", "Interface");
        dict["0:5:326"] = new MxProDeviceTypeDefinition(0, 5, 326, "Apollo", "Soteria DIN I/O Unit", "Interface");
        dict["0:5:327"] = new MxProDeviceTypeDefinition(0, 5, 327, "Apollo", "Soteria DIN Switch Monitor", "Interface");
        dict["0:5:328"] = new MxProDeviceTypeDefinition(0, 5, 328, "Apollo", "Soteria DIN Mains I/O Unit", "Interface");
        dict["0:5:329"] = new MxProDeviceTypeDefinition(0, 5, 329, "Apollo", "Soteria Twin Switch Monitor", "Interface");
        dict["0:5:332"] = new MxProDeviceTypeDefinition(0, 5, 332, "Apollo", "Soteria Dimension W/ Iso", "Detector");
        dict["0:5:337"] = new MxProDeviceTypeDefinition(0, 5, 337, "Apollo", "Soteria Open Area Sounder", "Sounder");
        dict["0:5:338"] = new MxProDeviceTypeDefinition(0, 5, 338, "Apollo", "Soteria Open Area VID", "Beacon / VID");
        dict["0:5:339"] = new MxProDeviceTypeDefinition(0, 5, 339, "Apollo", "Soteria Open Area Sounder VID", "Sounder / Beacon");
        dict["0:5:340"] = new MxProDeviceTypeDefinition(0, 5, 340, "Apollo", "Soteria Open Area VAD", "VAD");
        dict["0:5:341"] = new MxProDeviceTypeDefinition(0, 5, 341, "Apollo", "Soteria Open Area Sounder VAD", "Sounder / VAD");
        dict["0:5:342"] = new MxProDeviceTypeDefinition(0, 5, 342, "Apollo", "Soteria Beam Detector", "Detector");
        dict["0:5:343"] = new MxProDeviceTypeDefinition(0, 5, 343, "Apollo", "Soteria Dual Multi Sensor", "Detector");
        dict["0:5:359"] = new MxProDeviceTypeDefinition(0, 5, 359, "Apollo", "Soteria Tri-Sensor H/O/CO", "Detector");


        // Panel / internal
        dict["2:0:12"] = new MxProDeviceTypeDefinition(2, 0, 12, "Panel / Internal", "MxPro Panel Internal Points", "Panel / Internal");
        // Repeating an existing key here would replace the earlier value rather than throw, since
        // the indexer is used instead of Add.
        dict["2:0:19"] = new MxProDeviceTypeDefinition(2, 0, 19, "Panel / Internal", "Mx5010 Repeater", "Panel / Repeater");
        dict["2:0:20"] = new MxProDeviceTypeDefinition(2, 0, 20, "Panel / Internal", "Mx5020 Repeater", "Panel / Repeater");
        dict["2:0:21"] = new MxProDeviceTypeDefinition(2, 0, 21, "Panel / Internal", "Mx5030 Repeater", "Panel / Repeater");

        return dict;
    }

    /// <summary>
    /// Builds the key in the same protocol:series:device order used in the table, so
    /// GetDefinition(0, 5, 258) looks up "0:5:258".
    /// </summary>
    public static MxProDeviceTypeDefinition GetDefinition(int protocolId, int seriesType, int deviceId)
    {
        var key = $"{protocolId}:{seriesType}:{deviceId}";
        // Misses never throw: GetDefinition(1, 0, 7) returns a new record named "Unknown Device
        // (1:0:7)" in category Unknown, with its protocol name from GetProtocolName. The record is
        // not stored, so each miss allocates a fresh one.
        if (Definitions.TryGetValue(key, out var definition))
        {
            return definition;
        }

        // Fallback for unrecognised device IDs
        return new MxProDeviceTypeDefinition(
            protocolId,
            seriesType,
            deviceId,
            GetProtocolName(protocolId),
            $"Unknown Device ({key})",
            "Unknown"
        );
    }

    /// <summary>
    /// IDs 0 to 6 have fixed names; any other value, including negatives, falls through to a
    /// generic label such as "Protocol 9".
    /// </summary>
    public static string GetProtocolName(int protocolId)
    {
        return protocolId switch
        {
            0 => "Apollo",
            1 => "Hochiki",
            2 => "Panel / Internal",
            3 => "LXP / EasySafe",
            4 => "AV",
            5 => "Nittan",
            6 => "Panel / Repeater",
            _ => $"Protocol {protocolId}"
        };
    }
}
