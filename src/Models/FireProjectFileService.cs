/*
 * Builds a FireProject from an SKF archive and defines the manifest types for a project file.
 * CreateFromSource opens the archive once and reads the Points table. It labels each point through
 * MxProDeviceTypeLookup and keeps points with a loop number above zero as device points. It then
 * summarises those device points per zone, taking zone names from the Zones table. The output
 * group and logic tables are read only to count their rows. A table that is missing yields an
 * empty list rather than an error.
 */
using System.IO;
using System.IO.Compression;
using System.Text.Json;
using System.Text.Json.Serialization;
using BelvoTec.Studio.Services;

namespace BelvoTec.Studio.Models;

public sealed class FireProjectManifest
{
    public int FormatVersion { get; set; } = 1;
    public string ApplicationVersion { get; set; } = string.Empty;
    public Guid ProjectId { get; set; }
    public string ProjectName { get; set; } = "Untitled Project";
    public string PanelType { get; set; } = "Advanced MxPro";
    public DateTime CreatedAtUtc { get; set; }
    public DateTime LastSavedAtUtc { get; set; }
    public FireProjectSourceManifest Source { get; set; } = new();
}

public sealed class FireProjectSourceManifest
{
    public string OriginalFileName { get; set; } = string.Empty;
    public string EmbeddedPath { get; set; } = "source/original.skf";
    public string Sha256 { get; set; } = string.Empty;
}

/// <summary>
/// Imports an SKF file, a ZIP archive whose entries are configuration tables named by their file
/// name without extension; ".json" entries hold their table as an array of row objects.
/// </summary>
public sealed class FireProjectFileService
{
    /// <summary>
    /// Property names are matched ignoring case, so JSON keys need not follow the C# casing.
    /// </summary>
    private static readonly JsonSerializerOptions TableJsonOptions = new() { PropertyNameCaseInsensitive = true };

    public FireProject CreateFromSource(string path)
    {
        using var archive = ZipFile.OpenRead(path);
        var points = ReadTable<MxProPoint>(archive, "Points");
        // Definitions are resolved before filtering, so AllPoints and DevicePoints both carry the
        // names and category.
        foreach (var point in points)
        {
            var definition = MxProDeviceTypeLookup.GetDefinition(point.ProtocolId, point.SeriesType, point.DeviceId);
            point.ProtocolName = definition.ProtocolName;
            point.DeviceTypeName = definition.DeviceTypeName;
            point.DeviceCategory = definition.Category;
        }

        var devicePoints = points.Where(point => point.LoopNumber > 0).ToList();
        // For a zone number absent from the Zones table the lookup yields no rows, so ZoneText
        // falls back to "Zone N".
        var zoneRows = ReadTable<MxProZoneSummary>(archive, "Zones").ToLookup(zone => zone.ZoneNumber);
        var groupRows = ReadTable<MxProOutputGroup>(archive, "OutputGroups");
        var lineRows = ReadTable<MxProOutputGroupLine>(archive, "OutputGroupLines");
        // Only zones holding at least one loop point appear; zones defined only in the Zones table
        // are dropped, and points with a zone of zero or below are left out. Example: loop points
        // in zones 3, 1, 3 give zone 1, then zone 3 with two points.
        var zones = devicePoints
            .Where(point => point.ZoneNumber > 0)
            .GroupBy(point => point.ZoneNumber)
            .OrderBy(zone => zone.Key)
            .Select(zone => new MxProZoneSummary
            {
                ZoneNumber = zone.Key,
                ZoneText = zoneRows[zone.Key].Select(row => row.ZoneText).FirstOrDefault(text => !string.IsNullOrWhiteSpace(text)) ?? $"Zone {zone.Key}",
                LoopPointCount = zone.Count(),
                PhysicalDeviceCount = CountPhysicalDevices(zone),
                InputCount = zone.Count(point => point.PointType.Contains("Input")),
                OutputCount = zone.Count(point => point.PointType.Contains("Output")),
                DetectorCount = zone.Count(point => point.DeviceCategory == "Detector"),
                McpCount = zone.Count(point => point.DeviceCategory == "MCP"),
                InterfaceCount = zone.Count(point => point.DeviceCategory == "Interface"),
                SounderCount = zone.Count(point => point.DeviceCategory.Contains("Sounder"))
            })
            .ToList();

        return new FireProject
        {
            ProjectName = Path.GetFileNameWithoutExtension(path),
            SourceFilePath = path,
            OriginalSourceFileName = Path.GetFileName(path),
            TableNames = archive.Entries.Select(entry => Path.GetFileNameWithoutExtension(entry.Name)).ToList(),
            JsonTableCount = archive.Entries.Count(IsJsonTable),
            AllPoints = points,
            DevicePoints = devicePoints,
            TotalPointCount = points.Count,
            LoopPointCount = devicePoints.Count,
            LoopDeviceCount = CountPhysicalDevices(devicePoints),
            DeviceCount = CountPhysicalDevices(points),
            Zones = zones,
            ZoneCount = zones.Count,
            OutputGroupCount = groupRows.Select(group => (group.NetworkAddress, group.GroupNumber))
                .Union(lineRows.Select(line => (line.NetworkAddress, line.GroupNumber)))
                .Count(),
            OutputGroupLineCount = lineRows.Count,
            LogicStatementCount = ReadTable<JsonElement>(archive, "LogicStatements").Count,
            LogicStatementLineCount = ReadTable<JsonElement>(archive, "LogicStatementLines").Count
        };
    }

    /// <summary>
    /// Reads one JSON table of an SKF file; a table the file does not hold reads as empty.
    /// </summary>
    public static List<T> ReadTable<T>(string path, string tableName)
    {
        using var archive = ZipFile.OpenRead(path);
        // Each call reopens the archive, so reading several tables this way opens the file once
        // per table.
        return ReadTable<T>(archive, tableName);
    }

    private static List<T> ReadTable<T>(ZipArchive archive, string tableName)
    {
        // The first JSON entry whose name matches, ignoring case, is used.
        var entry = archive.Entries.FirstOrDefault(item => IsJsonTable(item)
            && string.Equals(Path.GetFileNameWithoutExtension(item.Name), tableName, StringComparison.OrdinalIgnoreCase));
        if (entry is null)
        {
            return [];
        }

        using var stream = entry.Open();
        // A JSON null document becomes an empty list, but malformed JSON throws from Deserialize.
        return JsonSerializer.Deserialize<List<T>>(stream, TableJsonOptions) ?? [];
    }

    private static bool IsJsonTable(ZipArchiveEntry entry) =>
        entry.Name.EndsWith(".json", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Sub-addresses of one device share its network, loop and address, so they count once.
    /// </summary>
    private static int CountPhysicalDevices(IEnumerable<MxProPoint> points) =>
        points.Select(point => (point.NetworkAddress, point.LoopNumber, point.LoopAddress)).Distinct().Count();
}
