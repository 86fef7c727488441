/*
 * Describes how a cause and effect matrix PDF is set up and what it contains. The options hold
 * title-block text, issue details, page size and include switches, all with defaults. The model
 * holds a title, project details and a list of sheets. Each sheet has notes, grouped columns and
 * rows, and each row has a cause, a detail and a list of action strings.
 */
namespace BelvoTec.Studio.Models.Exports;

public sealed class CauseEffectPdfOptions
{
    public string CompanyName { get; set; } = "BelvoTec Studio";
    public string CompanyDetails { get; set; } = string.Empty;
    public string LogoPath { get; set; } = string.Empty;
    public string DocumentTitle { get; set; } = "Cause and Effect Matrix";
    public string ProjectName { get; set; } = string.Empty;
    public string DocumentReference { get; set; } = string.Empty;
    public string Revision { get; set; } = string.Empty;
    public string PreparedBy { get; set; } = string.Empty;
    public string CheckedBy { get; set; } = string.Empty;
    public string IssueStatus { get; set; } = string.Empty;
    /// <summary>
    /// DateTime.Today is read when each options object is created, so the default is the local date
    /// at that moment with a midnight time part.
    /// </summary>
    public DateTime IssueDate { get; set; } = DateTime.Today;
    public CauseEffectPdfPageSize PageSize { get; set; } = CauseEffectPdfPageSize.A3;
    /// <summary>
    /// Every include flag below starts as true, so a new options object turns on each optional
    /// element until a flag is cleared.
    /// </summary>
    public bool IncludeBelvoTecAttribution { get; set; } = true;
    public bool IncludeSourceFile { get; set; } = true;
    public bool IncludePanelType { get; set; } = true;
    public bool IncludeGeneratedTimestamp { get; set; } = true;
    public bool IncludeVerificationStatement { get; set; } = true;
    public bool IncludeSheetNotes { get; set; } = true;
    public bool ExportAllSheets { get; set; } = true;
}

public sealed class CauseEffectPdfModel
{
    public string Title { get; set; } = "Cause and Effect Matrix";
    public string ProjectName { get; set; } = string.Empty;
    public string SourceFile { get; set; } = string.Empty;
    public string SystemName { get; set; } = string.Empty;
    public List<CauseEffectPdfSheet> Sheets { get; set; } = new();
}

public sealed class CauseEffectPdfSheet
{
    public string Name { get; set; } = "Cause and Effect Matrix";
    public string Notes { get; set; } = string.Empty;
    public List<CauseEffectPdfColumn> Columns { get; set; } = new();
    public List<CauseEffectPdfRow> Rows { get; set; } = new();
}

public sealed class CauseEffectPdfColumn
{
    public string Key { get; set; } = string.Empty;
    public string GroupKey { get; set; } = string.Empty;
    public string GroupText { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
}

public sealed class CauseEffectPdfRow
{
    public string Cause { get; set; } = string.Empty;
    public string Detail { get; set; } = string.Empty;
    /// <summary>
    /// Nothing in these types ties the number or order of Actions to the sheet's Columns.
    /// </summary>
    public List<string> Actions { get; set; } = new();
}
