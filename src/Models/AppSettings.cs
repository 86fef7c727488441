/*
 * Holds application preferences as a mutable property bag whose defaults are applied at
 * construction; the class itself checks no values, so any validation or use of each setting
 * happens outside it.
 */
namespace BelvoTec.Studio.Models;

public sealed class AppSettings
{
    public string CompanyName { get; set; } = "BelvoTec Studio";
    public string CompanyDetails { get; set; } = string.Empty;
    public string CompanyLogoPath { get; set; } = string.Empty;
    public bool IncludeBelvoTecAttribution { get; set; } = true;
    public bool IncludeSourceFile { get; set; } = true;
    public bool IncludePanelType { get; set; } = true;
    public bool IncludeGeneratedTimestamp { get; set; } = true;
    /// <summary>
    /// A .NET custom format string that is day-first with a 24-hour clock; an invalid pattern would
    /// only surface where it gets used for formatting.
    /// </summary>
    public string DateTimeFormat { get; set; } = "dd/MM/yyyy HH:mm";
    public string DefaultExportFolder { get; set; } = string.Empty;
    public string DefaultPdfPageSize { get; set; } = "A3";
    public bool PdfIncludeVerificationStatement { get; set; } = true;
    public bool PdfIncludeSheetNotes { get; set; } = true;
    public bool RememberLastProject { get; set; } = true;
    /// <summary>
    /// Defaults to false even though RememberLastProject defaults to true.
    /// </summary>
    public bool ReopenLastProject { get; set; }
    public bool OpenExportAfterSaving { get; set; }
    public bool CheckForUpdates { get; set; } = true;
    /// <summary>
    /// Stays null until something assigns it.
    /// </summary>
    public DateTime? LastUpdateCheckUtc { get; set; }
    public string SkippedUpdateVersion { get; set; } = string.Empty;
    public string UpdateChannel { get; set; } = "preview";
}
