/*
 * Collects PDF export options in a dialog. The constructor fills the fields from the caller's
 * title and project name and from the settings' defaults. Ok_Click builds Options from the edited
 * fields plus the settings' company name, details and logo, and closes the dialog with a true
 * result, so a null Options means the dialog was not accepted.
 */
using System.Windows;
using BelvoTec.Studio.Models.Exports;
using BelvoTec.Studio.Services;

namespace BelvoTec.Studio.Views;

/// <summary>
/// Asks for the title block and optional sections of a PDF export; Options is set when the user
/// accepts. Company name, details and logo come from the settings.
/// </summary>
public partial class CauseEffectPdfExportDialog : Window
{
    public CauseEffectPdfExportDialog(string title,
                                      string projectName,
                                      bool includeExcludeOption,
                                      double widthMultiplier,
                                      bool landscapeOnly,
                                      string formatDescription)
    {
        InitializeComponent();
        var settings = SettingsService.Current;
        Title = title;
        FormatText.Text = formatDescription;
        // The size note is added only for a multiplier above 1; with 3 the "0.#" format drops the
        // zero decimal and prints "about 3 times".
        PageSizeHintText.Text = (landscapeOnly ? "Pages are printed landscape." : "Choose the page size that suits the content.") +
            (widthMultiplier > 1 ? $" The content is about {widthMultiplier:0.#} times a page's width, so a larger page keeps it readable." : string.Empty);
        // The document title starts as the dialog's own title and can be edited before export.
        DocumentTitleBox.Text = title;
        ProjectNameBox.Text = projectName;
        IssueDatePicker.SelectedDate = DateTime.Today;
        PageSizeBox.ItemsSource = Enum.GetValues<CauseEffectPdfPageSize>();
        // The setting is parsed case-insensitively, so "a2" selects A2; a missing or unrecognised
        // value selects A3.
        PageSizeBox.SelectedItem = Enum.TryParse<CauseEffectPdfPageSize>(settings.DefaultPdfPageSize, true, out var pageSize)
            ? pageSize
            : CauseEffectPdfPageSize.A3;
        AttributionCheck.IsChecked = settings.IncludeBelvoTecAttribution;
        SourceFileCheck.IsChecked = settings.IncludeSourceFile;
        PanelTypeCheck.IsChecked = settings.IncludePanelType;
        TimestampCheck.IsChecked = settings.IncludeGeneratedTimestamp;
        VerificationCheck.IsChecked = settings.PdfIncludeVerificationStatement;
        SheetNotesCheck.IsChecked = settings.PdfIncludeSheetNotes;
        // Collapsing the export-all-sheets box only hides it; Ok_Click still reads its check
        // state.
        ExportAllSheetsCheck.Visibility = includeExcludeOption ? Visibility.Visible : Visibility.Collapsed;
    }

    public CauseEffectPdfOptions? Options { get; private set; }

    private void Ok_Click(object sender, RoutedEventArgs e)
    {
        var settings = SettingsService.Current;
        // Text fields are trimmed, and a cleared issue date falls back to today.
        Options = new CauseEffectPdfOptions
        {
            CompanyName = settings.CompanyName,
            CompanyDetails = settings.CompanyDetails,
            LogoPath = settings.CompanyLogoPath,
            DocumentTitle = DocumentTitleBox.Text.Trim(),
            ProjectName = ProjectNameBox.Text.Trim(),
            DocumentReference = DocumentReferenceBox.Text.Trim(),
            Revision = RevisionBox.Text.Trim(),
            PreparedBy = PreparedByBox.Text.Trim(),
            CheckedBy = CheckedByBox.Text.Trim(),
            IssueStatus = IssueStatusBox.Text.Trim(),
            IssueDate = IssueDatePicker.SelectedDate ?? DateTime.Today,
            PageSize = (CauseEffectPdfPageSize)PageSizeBox.SelectedItem,
            IncludeBelvoTecAttribution = AttributionCheck.IsChecked == true,
            IncludeSourceFile = SourceFileCheck.IsChecked == true,
            IncludePanelType = PanelTypeCheck.IsChecked == true,
            IncludeGeneratedTimestamp = TimestampCheck.IsChecked == true,
            IncludeVerificationStatement = VerificationCheck.IsChecked == true,
            IncludeSheetNotes = SheetNotesCheck.IsChecked == true,
            ExportAllSheets = ExportAllSheetsCheck.IsChecked == true
        };
        // In WPF, setting DialogResult closes the window and makes ShowDialog return true.
        DialogResult = true;
    }
}
