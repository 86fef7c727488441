/*
 * Read models for MxPro panel data: cause-and-effect matrix columns and rows, output groups and
 * their lines, loop points and zone summaries. A matrix holds columns and rows of mark strings. An
 * output group holds lines, and each line can carry the MxProPoint devices assigned to its target.
 * Most types derive display text, such as point references in the form "N1 L2 P15.3", and a
 * lower-cased SearchText that joins their fields. Nested SearchText is included, so filtering a
 * group also matches text from its lines and their devices.
 */
namespace BelvoTec.Studio.Models;

public sealed class MxProCauseEffectMatrix
{
    public List<MxProCauseEffectColumn> Columns { get; set; } = [];
    public List<MxProCauseEffectRow> Rows { get; set; } = [];

    /// <summary>
    /// Counts non-blank marks across all rows. Rows with marks ["X", "", ""] and [" ", "A"] give 2,
    /// because whitespace-only marks count as empty.
    /// </summary>
    public int RelationshipCount =>
        Rows.Sum(row => row.Marks.Count(mark => !string.IsNullOrWhiteSpace(mark)));
}

public sealed class MxProCauseEffectPoint
{
    public int NetworkAddress { get; set; }
    public int LoopNumber { get; set; }
    public int LoopAddress { get; set; }
    public int SubAddress { get; set; }
    public int ZoneNumber { get; set; }
    public int OutputGroup { get; set; }

    public string Location { get; set; } = string.Empty;
    public string DeviceType { get; set; } = "Programmed Point";

    /// <summary>
    /// Joins network, loop, loop address and sub-address, for example "1:2:15:0". Zone and output
    /// group are not part of the key, so two points that differ only in those fields share a key.
    /// </summary>
    public string Key =>
        $"{NetworkAddress}:{LoopNumber}:{LoopAddress}:{SubAddress}";
}

public sealed class MxProCauseEffectColumn
{
    public string Key { get; set; } = string.Empty;
    public int NetworkAddress { get; set; }
    public int GroupNumber { get; set; }
    public string GroupText { get; set; } = string.Empty;
    public int LoopNumber { get; set; }
    public int LoopAddress { get; set; }
    public int SubAddress { get; set; }

    public string Location { get; set; } = string.Empty;
    public string DeviceType { get; set; } = string.Empty;

    public string PointReference
    {
        get
        {
            // A loop number of 0 or below is shown as internal: network 1, loop 0, address 5 gives
            // "N1 Internal 0:5". Network 1, loop 2, address 15, sub 3 gives "N1 L2 P15.3", and the
            // sub-address is only appended when it is positive.
            if (LoopNumber <= 0)
                return $"N{NetworkAddress} Internal {LoopNumber}:{LoopAddress}{(SubAddress > 0 ? $".{SubAddress}" : string.Empty)}";

            return $"N{NetworkAddress} L{LoopNumber} P{LoopAddress}{(SubAddress > 0 ? $".{SubAddress}" : string.Empty)}";
        }
    }

    /// <summary>
    /// Location is preferred and DeviceType is the fallback; when both are blank the result ends in
    /// " - ".
    /// </summary>
    public string DisplayName =>
        string.IsNullOrWhiteSpace(Location)
            ? PointReference + " - " + DeviceType
            : PointReference + " - " + Location;
}

public sealed class MxProCauseEffectRow
{
    public string Key { get; set; } = string.Empty;
    public string Cause { get; set; } = string.Empty;
    public string Detail { get; set; } = string.Empty;
    public List<string> Marks { get; set; } = [];

    public string SearchText => (Cause + " " + Detail).ToLowerInvariant();
}

public sealed class MxProOutputGroup
{
    public int NetworkAddress { get; set; }
    public int GroupNumber { get; set; }
    public int UsedFor { get; set; }
    public string GroupText { get; set; } = string.Empty;
    public List<MxProOutputGroupLine> Lines { get; set; } = [];

    public int LineCount => Lines.Count;

    public string DisplayName =>
        string.IsNullOrWhiteSpace(GroupText)
            ? $"Output Group {GroupNumber}"
            : GroupText;

    /// <summary>
    /// Includes every line's SearchText, which in turn includes its applicable devices, so a group
    /// matches text found anywhere beneath it.
    /// </summary>
    public string SearchText =>
        $"{NetworkAddress} {GroupNumber} {UsedFor} {GroupText} {string.Join(' ', Lines.Select(line => line.SearchText))}".ToLowerInvariant();
}

public sealed class MxProOutputGroupLine
{
    public int NetworkAddress { get; set; }
    public int GroupNumber { get; set; }
    public int GroupLineNumber { get; set; }
    public int Operation { get; set; }
    public int OutputStyleNumber { get; set; }

    public int PointNetworkAddress { get; set; }
    public int PointLoopNumber { get; set; }
    public int PointLoopAddress { get; set; }
    public int PointSubAddress { get; set; }
    public int PointCriteria { get; set; }

    public int ZoneFrom { get; set; }
    public int ZoneTo { get; set; }
    public int ZoneQualifiers { get; set; }

    public int AudioAreaNumber { get; set; }
    public int AudioMessageSet { get; set; }
    public int TimeClockNumber { get; set; }
    public int InternalRuleNumber { get; set; }
    public int LogicStatementNumber { get; set; }
    public int PointZoneNumber { get; set; }

    public string PointLocation { get; set; } = string.Empty;
    public string PointDeviceType { get; set; } = string.Empty;
    public string PointCategory { get; set; } = string.Empty;
    public List<MxProPoint> ApplicableDevices { get; set; } = [];

    public int ApplicableDeviceCount => ApplicableDevices.Count;
    public bool HasApplicableDevices => ApplicableDevices.Count > 0;
    public bool IsZoneTarget => ZoneFrom > 0 || ZoneTo > 0;

    public string ApplicableDevicesHeading =>
        $"Devices currently assigned to {TargetReference} ({ApplicableDeviceCount})";

    /// <summary>
    /// Checks targets in a fixed priority order: point address, then zone range, audio area, time
    /// clock, internal rule and logic statement. A line with PointLoopAddress 4 and ZoneFrom 2
    /// reports "Point". TargetReference tests the same conditions in the same order, so the two
    /// properties agree.
    /// </summary>
    public string TargetType
    {
        get
        {
            if (PointLoopAddress > 0)
                return "Point";

            if (IsZoneTarget)
                return "Zone";

            if (AudioAreaNumber > 0)
                return "Audio Area";

            if (TimeClockNumber > 0)
                return "Time Clock";

            if (InternalRuleNumber > 0)
                return "Internal Rule";

            if (LogicStatementNumber > 0)
                return "Logic Statement";

            return "Other";
        }
    }

    public string TargetReference
    {
        get
        {
            if (PointLoopAddress > 0)
            {
                // The sub-address is appended only when positive: address 15 with sub 0 gives "N1
                // L2 P15".
                var address = PointSubAddress > 0
                    ? $"{PointLoopAddress}.{PointSubAddress}"
                    : PointLoopAddress.ToString();

                return $"N{PointNetworkAddress} L{PointLoopNumber} P{address}";
            }

            if (IsZoneTarget)
            {
                // When ZoneTo is not above ZoneFrom, a single zone is shown using the larger
                // value: From 5, To 0 gives "Zone 5" and From 6, To 3 gives "Zone 6". From 3, To 6
                // gives "Zones 3-6", and From 0, To 7 gives "Zones 0-7".
                if (ZoneTo <= ZoneFrom)
                    return $"Zone {Math.Max(ZoneFrom, ZoneTo)}";

                return $"Zones {ZoneFrom}-{ZoneTo}";
            }

            if (AudioAreaNumber > 0)
                return $"Audio Area {AudioAreaNumber}";

            if (TimeClockNumber > 0)
                return $"Time Clock {TimeClockNumber}";

            if (InternalRuleNumber > 0)
                return $"Internal Rule {InternalRuleNumber}";

            if (LogicStatementNumber > 0)
                return $"Logic Statement {LogicStatementNumber}";

            return "-";
        }
    }

    /// <summary>
    /// Falls back from location to device type to TargetReference, which is "-" when no target
    /// field is positive.
    /// </summary>
    public string Description
    {
        get
        {
            if (!string.IsNullOrWhiteSpace(PointLocation))
                return PointLocation;

            if (!string.IsNullOrWhiteSpace(PointDeviceType))
                return PointDeviceType;

            return TargetReference;
        }
    }

    /// <summary>
    /// Includes the derived TargetType and TargetReference and each applicable device's SearchText,
    /// so text from a device, such as its location, also finds the line.
    /// </summary>
    public string SearchText =>
        $"{GroupLineNumber} {Operation} {OutputStyleNumber} {PointCriteria} {TargetType} {TargetReference} {Description} {PointDeviceType} {PointCategory} {PointZoneNumber} {ZoneQualifiers} {AudioMessageSet} {string.Join(' ', ApplicableDevices.Select(point => point.SearchText))}".ToLowerInvariant();
}

public sealed class MxProPoint
{
    public int NetworkAddress { get; set; }
    public int LoopNumber { get; set; }
    public int LoopAddress { get; set; }
    public int SubAddress { get; set; }
    public int ZoneNumber { get; set; }
    public int DeviceId { get; set; }
    public int ProtocolId { get; set; }
    public int SeriesType { get; set; }
    public int InputAction { get; set; }
    public int OutputGroup { get; set; }
    public int InputPoint { get; set; }
    public int OutputPoint { get; set; }
    public int Measurement { get; set; }
    public int Purpose { get; set; }
    public int FireCategory { get; set; }
    public bool DoubleKnock { get; set; }

    public string ProtocolName { get; set; } = "Unknown";
    public string DeviceTypeName { get; set; } = "Unknown Device";
    public string DeviceCategory { get; set; } = "Unknown";
    public string Location { get; set; } = string.Empty;
    /// <summary>
    /// Combines protocol, series and device id with colons, for example "1:0:17".
    /// </summary>
    public string DeviceLookupKey => $"{ProtocolId}:{SeriesType}:{DeviceId}";

    public string PointReference
    {
        get
        {
            if (SubAddress <= 0)
                return LoopAddress.ToString();

            return $"{LoopAddress}.{SubAddress}";
        }
    }

    /// <summary>
    /// Non-positive loop numbers are shown as internal, for example "Internal (0)".
    /// </summary>
    public string LoopDisplay => LoopNumber > 0 ? LoopNumber.ToString() : $"Internal ({LoopNumber})";

    public string PointType
    {
        get
        {
            // The category check runs first, so a device whose category contains "Sounder" reads
            // "Output" even when InputPoint is set.
            if (IsOutputOnlyDeviceCategory())
                return "Output";

            // Any non-zero InputPoint counts as an input, negative values included. An output
            // needs a non-zero OutputPoint or a positive OutputGroup, and a point with neither
            // gives "Point".
            var hasInput = InputPoint != 0;
            var hasOutput = OutputPoint != 0 || OutputGroup > 0;

            if (hasInput && hasOutput)
                return "Input / Output";

            if (hasInput)
                return "Input";

            if (hasOutput)
                return "Output";

            return "Point";
        }
    }

    private bool IsOutputOnlyDeviceCategory()
    {
        // Sounder, Beacon and VAD match as case-insensitive substrings, so "Wall Sounder"
        // qualifies. Output and Indicator must match exactly, so "Output Module" does not.
        return DeviceCategory.Contains("Sounder", StringComparison.OrdinalIgnoreCase)
            || DeviceCategory.Contains("Beacon", StringComparison.OrdinalIgnoreCase)
            || DeviceCategory.Contains("VAD", StringComparison.OrdinalIgnoreCase)
            || DeviceCategory.Equals("Output", StringComparison.OrdinalIgnoreCase)
            || DeviceCategory.Equals("Indicator", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Zero or negative values are shown as "-".
    /// </summary>
    public string OutputGroupText => OutputGroup > 0 ? OutputGroup.ToString() : "-";
    public string InputActionText => InputAction > 0 ? InputAction.ToString() : "-";
    public string DoubleKnockText => DoubleKnock ? "Yes" : "No";

    public string SearchText =>
        $"{NetworkAddress} {LoopNumber} {LoopAddress} {SubAddress} {ZoneNumber} {DeviceId} {ProtocolId} {SeriesType} {ProtocolName} {DeviceTypeName} {DeviceCategory} {InputAction} {OutputGroup} {Location} {PointType}".ToLowerInvariant();
}

public sealed class MxProZoneSummary
{
    public int ZoneNumber { get; set; }
    public string ZoneText { get; set; } = string.Empty;
    public int LoopPointCount { get; set; }
    public int PhysicalDeviceCount { get; set; }
    public int InputCount { get; set; }
    public int OutputCount { get; set; }
    public int DetectorCount { get; set; }
    public int McpCount { get; set; }
    public int InterfaceCount { get; set; }
    public int SounderCount { get; set; }

    /// <summary>
    /// Joins every count and the zone text into one lower-cased string, so a search on a number
    /// such as "12" can match any count, not only the zone number.
    /// </summary>
    public string SearchText =>
        $"{ZoneNumber} {ZoneText} {LoopPointCount} {PhysicalDeviceCount} {InputCount} {OutputCount} {DetectorCount} {McpCount} {InterfaceCount} {SounderCount}".ToLowerInvariant();
}
