/*
 * Defines the document model that the logic designer serializes with System.Text.Json. A document
 * carries a file type and schema version, an identity, descriptive and issue metadata, timestamps
 * and a list of sheets. Each sheet keeps its own layout and scroll state plus lists of causes,
 * effects and actions. A LogicAction ties one cause to one effect through their Guid Ids. FilePath
 * is marked JsonIgnore, so it is left out of the serialized JSON.
 */
using System.Text.Json.Serialization;

namespace BelvoTec.Studio.Models;

public sealed class LogicDesignerDocument
{
    /// <summary>
    /// Newly constructed documents are stamped with these values through the property defaults; a
    /// deserialized document keeps whatever FileType and SchemaVersion the file contains.
    /// </summary>
    public const string CurrentFileType = "BelvoTecStudio.LogicDesigner";
    public const int CurrentSchemaVersion = 2;

    public string FileType { get; set; } = CurrentFileType;
    public int SchemaVersion { get; set; } = CurrentSchemaVersion;

    /// <summary>
    /// Each construction creates a fresh Guid; deserialization overwrites it when the JSON supplies
    /// DocumentId.
    /// </summary>
    public Guid DocumentId { get; set; } = Guid.NewGuid();

    public string Title { get; set; } =
        "Intelligent matrix / logic designer";

    public string SiteName { get; set; } =
        "Fire and Emergency Control Panel";

    public string SystemName { get; set; } = "MxPro 5 system";

    public string Description { get; set; } =
        "Simple cause and effect designer for fire, panel and building logic.";

    public string DocumentReference { get; set; } = string.Empty;
    public string Revision { get; set; } = "A";
    public string PreparedBy { get; set; } = string.Empty;
    public string IssueStatus { get; set; } = "Draft";

    /// <summary>
    /// Both timestamps are set to the construction time, and nothing in this class updates
    /// ModifiedUtc afterwards.
    /// </summary>
    public DateTime CreatedUtc { get; set; } = DateTime.UtcNow;
    public DateTime ModifiedUtc { get; set; } = DateTime.UtcNow;

    /// <summary>
    /// A new document starts with exactly one default sheet; when the JSON includes Sheets,
    /// deserialization replaces this list.
    /// </summary>
    public List<LogicSheet> Sheets { get; set; } =
        [LogicSheet.CreateDefault()];

    [JsonIgnore]
    public string? FilePath { get; set; }
}

public sealed class LogicSheet
{
    public Guid Id { get; set; } = Guid.NewGuid();

    public string Name { get; set; } = "Cause & Effect Matrix";
    public string SheetType { get; set; } = "CauseEffectMatrix";
    public string Notes { get; set; } = string.Empty;

    /// <summary>
    /// Layout sizes and scroll offsets are persisted per sheet, so each sheet keeps its own header
    /// height, column widths and scroll position.
    /// </summary>
    public double HeaderHeight { get; set; } = 295;
    public double CauseColumnWidth { get; set; } = 320;
    public double EffectColumnWidth { get; set; } = 34;
    public double VerticalScrollOffset { get; set; }
    public double HorizontalScrollOffset { get; set; }

    public List<LogicCause> Causes { get; set; } = [];
    public List<LogicEffect> Effects { get; set; } = [];
    /// <summary>
    /// Each entry links the Id of a cause with the Id of an effect. Action is a plain string that
    /// LogicActionCatalog.FromCode can resolve case-insensitively.
    /// </summary>
    public List<LogicAction> Actions { get; set; } = [];

    public static LogicSheet CreateDefault()
    {
        return new LogicSheet();
    }
}

public sealed class LogicCause
{
    public Guid Id { get; set; } = Guid.NewGuid();

    public string Reference { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string Category { get; set; } = "Fire";
    public string Notes { get; set; } = string.Empty;
}

public sealed class LogicEffect
{
    public Guid Id { get; set; } = Guid.NewGuid();

    public string Reference { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string Category { get; set; } = "Output";
    public string Notes { get; set; } = string.Empty;
}

public sealed class LogicAction
{
    public Guid CauseId { get; set; }
    public Guid EffectId { get; set; }

    public string Action { get; set; } = string.Empty;
    public string Notes { get; set; } = string.Empty;

    /// <summary>
    /// Null means no delay or duration was given, which is distinct from an explicit 0.
    /// </summary>
    public int? DelaySeconds { get; set; }
    public int? DurationSeconds { get; set; }
}
