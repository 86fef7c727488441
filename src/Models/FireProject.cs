/*
 * Holds one loaded fire panel project: its identity and file paths, summary counts taken from the
 * imported configuration, and the point, zone and output group lists behind those counts. A
 * project counts as saved only once ProjectFilePath is non-blank.
 */
using System.IO;

namespace BelvoTec.Studio.Models;

public sealed class FireProject
{
    public Guid ProjectId { get; set; } = Guid.NewGuid();
    public string ProjectName { get; set; } = "Untitled Project";
    public string ProjectFilePath { get; set; } = string.Empty;
    public string SourceFilePath { get; set; } = string.Empty;
    public string OriginalSourceFileName { get; set; } = string.Empty;
    /// <summary>
    /// A recorded original name wins over the name in SourceFilePath, so the shown name stays the
    /// imported one even when SourceFilePath points elsewhere.
    /// </summary>
    public string SourceFileName => string.IsNullOrWhiteSpace(OriginalSourceFileName)
        ? Path.GetFileName(SourceFilePath)
        : OriginalSourceFileName;
    public string PanelType { get; set; } = "Advanced MxPro";
    /// <summary>
    /// Both timestamps default to local time at construction, while LastSavedAt stays at its
    /// default until it is set.
    /// </summary>
    public DateTime CreatedAt { get; set; } = DateTime.Now;
    public DateTime ImportedAt { get; set; } = DateTime.Now;
    public DateTime LastSavedAt { get; set; }
    /// <summary>
    /// A new project starts flagged as having unsaved changes.
    /// </summary>
    public bool HasUnsavedChanges { get; set; } = true;

    public bool IsSavedProject => !string.IsNullOrWhiteSpace(ProjectFilePath);
    public string ProjectStatusText => IsSavedProject
        ? $"Saved project · {Path.GetFileName(ProjectFilePath)}"
        : "Imported configuration · not yet saved as a BelvoTec project";

    public List<string> TableNames { get; set; } = [];
    public int JsonTableCount { get; set; }
    public int TotalPointCount { get; set; }
    public int LoopPointCount { get; set; }
    public int LoopDeviceCount { get; set; }
    public int DeviceCount { get; set; }
    public int ZoneCount { get; set; }
    public int OutputGroupCount { get; set; }
    public int OutputGroupLineCount { get; set; }
    public int LogicStatementCount { get; set; }
    public int LogicStatementLineCount { get; set; }

    public List<MxProPoint> AllPoints { get; set; } = [];
    public List<MxProPoint> DevicePoints { get; set; } = [];
    public List<MxProZoneSummary> Zones { get; set; } = [];
    public List<MxProOutputGroup> OutputGroups { get; set; } = [];
}
