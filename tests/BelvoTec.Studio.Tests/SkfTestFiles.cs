using System.IO.Compression;
using System.Text.Json;

namespace BelvoTec.Studio.Tests;

/// <summary>
/// Writes small SKF archives (one JSON entry a table) into a temporary folder for the tests.
/// </summary>
internal static class SkfTestFiles
{
    public static string Write(string name, Dictionary<string, object[]> tables)
    {
        var folder = Path.Combine(Path.GetTempPath(), "belvotec-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        var path = Path.Combine(folder, name + ".skf");
        using var archive = ZipFile.Open(path, ZipArchiveMode.Create);
        foreach (var (table, rows) in tables)
        {
            using var writer = new StreamWriter(archive.CreateEntry(table + ".json").Open());
            writer.Write(JsonSerializer.Serialize(rows));
        }
        return path;
    }

    public static object Point(int loop, int address, int zone, int deviceId, string location, int subAddress = 0) => new
    {
        NetworkAddress = 1, LoopNumber = loop, LoopAddress = address, SubAddress = subAddress,
        ZoneNumber = zone, ProtocolId = 0, SeriesType = 5, DeviceId = deviceId, InputPoint = 1, Location = location
    };

    /// <summary>
    /// The baseline: a detector, a call point and a detector in zone 2, and one output group whose
    /// line is driven by the first detector.
    /// </summary>
    public static string WriteBaseline() => Write("Site A", new()
    {
        ["Points"] = [Point(1, 1, 1, 258, "Office"), Point(1, 2, 1, 257, "Stair MCP"), Point(1, 3, 2, 258, "Corridor")],
        ["Zones"] = [new { ZoneNumber = 1, ZoneText = "Ground floor" }, new { ZoneNumber = 2, ZoneText = "First floor" }],
        ["OutputGroups"] = [new { NetworkAddress = 1, GroupNumber = 1, GroupText = "Sounders" }],
        ["OutputGroupLines"] = [new { NetworkAddress = 1, GroupNumber = 1, GroupLineNumber = 1, PointNetworkAddress = 1, PointLoopNumber = 1, PointLoopAddress = 1 }]
    });

    /// <summary>
    /// The baseline with the call point removed, the zone 2 detector moved to zone 1 and renamed, a
    /// sounder added in zone 2, zone 1 renamed and a second, zone 2, line in the output group.
    /// </summary>
    public static string WriteCompared() => Write("Site B", new()
    {
        ["Points"] = [Point(1, 1, 1, 258, "Office"), Point(1, 3, 1, 258, "Corridor East"), Point(1, 4, 2, 337, "Lobby sounder")],
        ["Zones"] = [new { ZoneNumber = 1, ZoneText = "Ground floor west" }, new { ZoneNumber = 2, ZoneText = "First floor" }],
        ["OutputGroups"] = [new { NetworkAddress = 1, GroupNumber = 1, GroupText = "Sounders" }],
        ["OutputGroupLines"] =
        [
            new { NetworkAddress = 1, GroupNumber = 1, GroupLineNumber = 1, PointNetworkAddress = 1, PointLoopNumber = 1, PointLoopAddress = 1 },
            new { NetworkAddress = 1, GroupNumber = 1, GroupLineNumber = 2, ZoneFrom = 2 }
        ]
    });
}
