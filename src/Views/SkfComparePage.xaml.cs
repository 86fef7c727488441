/*
 * A WPF page that compares two SKF files and lists their differences in a filterable view, with a
 * details overlay and PDF export. It either compares two freely chosen files or compares the
 * active project against one chosen file. The paths, the last result, the category index and the
 * search text live in a static SessionState. That state is shared by standalone pages or kept per
 * project, so it outlives the page. InitializePage reads it back, and SaveSessionState writes it
 * after each user change. A stored result is reused only while its paths still match the current
 * paths, and picking or swapping files clears it until Compare runs again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BelvoTec.Studio.Controls.Comparison;
using BelvoTec.Studio.Models;
using BelvoTec.Studio.Models.Comparison;
using BelvoTec.Studio.Services;
using BelvoTec.Studio.Services.Comparison;
using BelvoTec.Studio.Services.Pdf;
using Microsoft.Win32;

namespace BelvoTec.Studio.Views;

public partial class SkfComparePage : Page
{
    /// <summary>
    /// Shared by every page built with the parameterless constructor, so standalone selections
    /// survive leaving and reopening the page.
    /// </summary>
    private static readonly SessionState StandaloneState = new();
    /// <summary>
    /// One state per project id, created on first request by GetProjectState.
    /// </summary>
    private static readonly Dictionary<Guid, SessionState> ProjectStates = [];
    private readonly SkfComparisonService _comparisonService = new();
    private readonly SkfComparisonPdfExportService _pdfExportService = new();
    /// <summary>
    /// Null in standalone mode; when set, the baseline is fixed, the baseline header is disabled,
    /// swapping is refused and automatic ordering is skipped.
    /// </summary>
    private readonly FireProject? _baselineProject;
    private readonly SessionState _sessionState;
    private ICollectionView? _view;
    private SkfComparisonResult? _result;
    /// <summary>
    /// Starts true: the category filter's initial selection fires Filter_Changed inside
    /// InitializeComponent, before the session state is assigned.
    /// </summary>
    private bool _isRestoringSession = true;
    private string _baselinePath = string.Empty;
    private string _comparedPath = string.Empty;

    public SkfComparePage()
    {
        InitializeComponent();
        _sessionState = StandaloneState;
        InitializePage();
    }

    public SkfComparePage(FireProject baselineProject)
    {
        // Checked before InitializeComponent, so a null project fails before any UI is built.
        ArgumentNullException.ThrowIfNull(baselineProject);
        InitializeComponent();
        _baselineProject = baselineProject;
        _sessionState = GetProjectState(baselineProject.ProjectId);
        // The baseline is overridden before the page is restored, so a stored result for another
        // baseline is dropped.
        _baselinePath = baselineProject.SourceFilePath;
        _sessionState.BaselinePath = _baselinePath;
        InitializePage();
        // Set after InitializePage because the project baseline cannot be browsed;
        // BaselineHeader_BrowseRequested also returns early in this mode.
        BaselineHeader.BrowseText = "Project SKF";
        BaselineHeader.IsEnabled = false;
        UpdateHeaders();
    }

    private void InitializePage()
    {
        // Setting SearchBox.Text and CategoryFilter.SelectedIndex below can raise Filter_Changed;
        // with the flag set, SaveSessionState returns early so a half-restored page is not written
        // back; the finally block clears it.
        _isRestoringSession = true;
        try
        {
            _baselinePath = _sessionState.BaselinePath;
            _comparedPath = _sessionState.ComparedPath;
            // In project mode the constructor has already replaced BaselinePath, so a result from
            // a run against another baseline path fails the match and is dropped here.
            _result = IsResultForCurrentPaths(_sessionState.Result) ? _sessionState.Result : null;
            // An empty collection still yields a view, so _view is set and ApplyFilter and
            // UpdateEmptyState work before any comparison.
            var items = _result?.Items ?? new ObservableCollection<SkfComparisonItem>();
            _view = CollectionViewSource.GetDefaultView(items);
            _view.Filter = FilterItem;
            DiffItems.ItemsSource = _view;
            SearchBox.Text = _sessionState.SearchText;
            // Keeps a stored index inside the combo box range: a stored 7 with four items selects
            // index 3.
            CategoryFilter.SelectedIndex = Math.Clamp(
                _sessionState.CategoryIndex,
                0,
                CategoryFilter.Items.Count - 1);
            UpdateHeaders();
            if (_result is not null)
            {
                SummaryText.Text = _result.Summary;
                ScopeText.Text = _baselineProject is null
                    ? "Standalone SKF comparison"
                    : "Compared against the active project source SKF";
            }
            ExportPdfButton.IsEnabled = _result is not null;
            ApplyFilter();
            UpdateEmptyState();
        }
        finally
        {
            _isRestoringSession = false;
        }
    }

    private static SessionState GetProjectState(Guid projectId)
    {
        // A first request for a project id adds a new empty state; later requests return that same
        // instance.
        if (!ProjectStates.TryGetValue(projectId, out var state))
        {
            state = new SessionState();
            ProjectStates[projectId] = state;
        }
        return state;
    }

    private void SaveSessionState()
    {
        if (_isRestoringSession) return;
        _sessionState.BaselinePath = _baselinePath;
        _sessionState.ComparedPath = _comparedPath;
        // A result that no longer matches the current paths is stored as null, so it cannot be
        // restored against other files.
        _sessionState.Result = IsResultForCurrentPaths(_result) ? _result : null;
        // SelectedIndex is -1 when nothing is selected; that is stored as 0.
        _sessionState.CategoryIndex = Math.Max(0, CategoryFilter.SelectedIndex);
        _sessionState.SearchText = SearchBox.Text;
    }

    private bool IsResultForCurrentPaths(SkfComparisonResult? result)
    {
        // Paths are compared case-insensitively: "C:\Data\A.skf" matches "c:\data\a.skf".
        return result is not null &&
            string.Equals(result.BaselinePath, _baselinePath, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(result.ComparedPath, _comparedPath, StringComparison.OrdinalIgnoreCase);
    }

    private void ClearComparisonResult()
    {
        _result = null;
        _sessionState.Result = null;
        // A fresh empty view replaces the old result's items, so the list empties at once.
        _view = CollectionViewSource.GetDefaultView(new ObservableCollection<SkfComparisonItem>());
        _view.Filter = FilterItem;
        DiffItems.ItemsSource = _view;
        // The message depends on whether both paths are set.
        SummaryText.Text = string.IsNullOrWhiteSpace(_baselinePath) || string.IsNullOrWhiteSpace(_comparedPath)
            ? "Select two SKF files to compare."
            : "Selected files changed. Run Compare to refresh the results.";
        ScopeText.Text = string.Empty;
        ExportPdfButton.IsEnabled = false;
        // The overlay may show an item from the discarded result, so it is closed.
        CloseDetails();
        UpdateEmptyState();
    }

    private void BaselineHeader_BrowseRequested(object sender, RoutedEventArgs e)
    {
        if (_baselineProject is not null) return;
        var path = SelectSkfFile("Select Baseline Advanced MxPro SKF File", _baselinePath);
        if (path is null) return;
        _baselinePath = path;
        // Reordering runs before the headers are refreshed and the state is saved, so both show
        // the final baseline and compared order.
        AutoOrderStandaloneFiles();
        ClearComparisonResult();
        UpdateHeaders();
        SaveSessionState();
    }

    private void ComparedHeader_BrowseRequested(object sender, RoutedEventArgs e)
    {
        var path = SelectSkfFile("Select Compared Advanced MxPro SKF File", _comparedPath);
        if (path is null) return;
        _comparedPath = path;
        AutoOrderStandaloneFiles();
        ClearComparisonResult();
        UpdateHeaders();
        SaveSessionState();
    }

    private void Compare_Click(object sender, RoutedEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(_baselinePath) || string.IsNullOrWhiteSpace(_comparedPath))
        {
            MessageBox.Show("Select both SKF files before comparing.", "SKF Compare",
                MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }

        // The comparison runs synchronously on the UI thread; both buttons stay disabled until the
        // finally block.
        CompareButton.IsEnabled = false;
        ExportPdfButton.IsEnabled = false;
        SummaryText.Text = "Comparing SKF files...";

        try
        {
            // Project mode compares the project object itself rather than reading the baseline
            // path again.
            _result = _baselineProject is null
                ? _comparisonService.CompareFiles(_baselinePath, _comparedPath, true)
                : _comparisonService.CompareProjectToFile(_baselineProject, _comparedPath);
            // The paths are taken back from the result so IsResultForCurrentPaths matches it, and
            // SaveSessionState keeps it.
            _baselinePath = _result.BaselinePath;
            _comparedPath = _result.ComparedPath;
            _view = CollectionViewSource.GetDefaultView(_result.Items);
            _view.Filter = FilterItem;
            DiffItems.ItemsSource = _view;
            ApplyFilter();
            UpdateHeaders();
            SummaryText.Text = _result.Summary;
            ScopeText.Text = _baselineProject is null
                ? "Standalone SKF comparison"
                : "Compared against the active project source SKF";
            SaveSessionState();
        }
        catch (Exception ex)
        {
            // On failure _result still holds its earlier value, so the finally block re-enables
            // export only if a previous result exists.
            MessageBox.Show("The SKF files could not be compared.\n\n" + ex.Message,
                "SKF Compare Failed", MessageBoxButton.OK, MessageBoxImage.Error);
            SummaryText.Text = "Comparison failed.";
        }
        finally
        {
            CompareButton.IsEnabled = true;
            ExportPdfButton.IsEnabled = _result is not null;
            UpdateEmptyState();
        }
    }

    private void ExportPdf_Click(object sender, RoutedEventArgs e)
    {
        if (_result is null)
        {
            MessageBox.Show("Run the comparison before exporting a report.", "SKF Compare",
                MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }

        // Falls back to the file names without extensions: "SiteA.skf" and "SiteB.skf" give "SiteA
        // vs SiteB".
        var title = _baselineProject?.ProjectName;
        if (string.IsNullOrWhiteSpace(title))
        {
            title = Path.GetFileNameWithoutExtension(_result.BaselineFileName) + " vs " +
                Path.GetFileNameWithoutExtension(_result.ComparedFileName);
        }

        var dialog = new CauseEffectPdfExportDialog(
            "SKF Comparison Report",
            title,
            includeExcludeOption: false,
            widthMultiplier: 1,
            landscapeOnly: false,
            formatDescription: "Landscape comparison report with file identities, change totals and full baseline-to-compared details.")
        {
            Owner = Window.GetWindow(this)
        };

        // Cancelling the dialog or getting no options ends the export without writing anything.
        if (dialog.ShowDialog() != true || dialog.Options is null)
            return;

        // With the same files this gives "SiteA vs SiteB - SKF Comparison.pdf"; a null path from
        // Resolve ends the export.
        var fileName = Path.GetFileNameWithoutExtension(_result.BaselineFileName) + " vs " +
            Path.GetFileNameWithoutExtension(_result.ComparedFileName) + " - SKF Comparison.pdf";
        var path = ExportPathService.Resolve(
            "Export SKF Comparison as PDF", "PDF Document (*.pdf)|*.pdf", fileName);
        if (path is null) return;

        try
        {
            _pdfExportService.Export(_result, dialog.Options, path);
            ExportCompletionService.HandleSuccessfulExport("SKF comparison report", path);
        }
        catch (Exception ex)
        {
            MessageBox.Show("The SKF comparison report could not be exported.\n\n" + ex.Message,
                "Export Failed", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void SwapSides_Click(object sender, RoutedEventArgs e)
    {
        if (_baselineProject is not null)
        {
            MessageBox.Show("Project comparisons keep the open project as the baseline.", "SKF Compare",
                MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }

        (_baselinePath, _comparedPath) = (_comparedPath, _baselinePath);
        // The swapped paths no longer match the stored result's paths, so the result is cleared.
        ClearComparisonResult();
        UpdateHeaders();
        SaveSessionState();
    }

    private void Filter_Changed(object sender, EventArgs e)
    {
        // Re-runs FilterItem over every item, then saves the filter; during restore the save is
        // skipped.
        ApplyFilter();
        SaveSessionState();
    }

    private bool FilterItem(object item)
    {
        if (item is not SkfComparisonItem diff) return false;
        // No selection is treated as "All changes", which lets every category through.
        var category = (CategoryFilter.SelectedItem as ComboBoxItem)?.Content?.ToString() ?? "All changes";
        if (!string.Equals(category, "All changes", StringComparison.OrdinalIgnoreCase) &&
            !string.Equals(category, diff.Category, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        // The query is trimmed and lowercased, " Zone " becomes "zone", and Contains is
        // case-sensitive, so it only matches lowercase text in SearchText.
        var search = SearchBox.Text.Trim().ToLowerInvariant();
        return string.IsNullOrWhiteSpace(search) || diff.SearchText.Contains(search);
    }

    private void ApplyFilter()
    {
        // _view is null only until InitializePage has assigned it.
        if (_view is null) return;
        _view.Refresh();
        UpdateEmptyState();
    }

    private void DiffRow_RowInvoked(object sender, RoutedEventArgs e)
    {
        // Ignores senders that are not DiffRow and rows not bound to a comparison item.
        if (sender is not DiffRow row || row.DataContext is not SkfComparisonItem item) return;
        DetailsPathText.Text = item.Category + " · " + item.Path;
        DetailsStatusText.Text = item.Status.ToString();
        DetailsFieldText.Text = item.FieldName;
        DetailsOldValueText.Text = DisplayValue(item.OldValue);
        DetailsOldDetailText.Text = item.OldDetail;
        // Empty detail lines are collapsed rather than left blank.
        DetailsOldDetailText.Visibility = string.IsNullOrWhiteSpace(item.OldDetail)
            ? Visibility.Collapsed : Visibility.Visible;
        DetailsNewValueText.Text = DisplayValue(item.NewValue);
        DetailsNewDetailText.Text = item.NewDetail;
        DetailsNewDetailText.Visibility = string.IsNullOrWhiteSpace(item.NewDetail)
            ? Visibility.Collapsed : Visibility.Visible;
        DetailsChangesItems.ItemsSource = item.Changes;
        // The grouped panel is shown only when the item carries field-level changes.
        GroupedChangesPanel.Visibility = item.Changes.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        DetailsExplanationText.Text = BuildExplanation(item);
        DetailsOverlay.Visibility = Visibility.Visible;
    }

    private void CloseDetails_Click(object sender, RoutedEventArgs e) => CloseDetails();
    private void DetailsBackdrop_Click(object sender, MouseButtonEventArgs e) => CloseDetails();

    private void CloseDetails()
    {
        DetailsOverlay.Visibility = Visibility.Collapsed;
        // Unbinding the change list keeps the closed overlay from holding the last item's changes.
        DetailsChangesItems.ItemsSource = null;
    }

    /// <summary>
    /// Blank or whitespace values are shown as a dash.
    /// </summary>
    private static string DisplayValue(string value) => string.IsNullOrWhiteSpace(value) ? "—" : value;

    /// <summary>
    /// Checks run in a fixed order: added, removed, grouped changes, output group, then a generic
    /// message. Two changes named "Zone" and "Label" give "This device has 2 changed fields: Zone,
    /// Label."
    /// </summary>
    private static string BuildExplanation(SkfComparisonItem item)
    {
        var oldValue = DisplayValue(item.OldValue);
        var newValue = DisplayValue(item.NewValue);

        if (item.Status == DiffChangeKind.Added)
        {
            return $"This {item.FieldName.ToLowerInvariant()} exists only in the compared configuration.";
        }

        if (item.Status == DiffChangeKind.Removed)
        {
            return $"This {item.FieldName.ToLowerInvariant()} exists only in the baseline configuration.";
        }

        if (item.Changes.Count > 0)
        {
            var changedFields = string.Join(", ", item.Changes.Select(change => change.FieldName));
            return $"This device has {item.Changes.Count} changed " +
                   $"field{(item.Changes.Count == 1 ? string.Empty : "s")}: {changedFields}. " +
                   "The list shows the device once; the exact field-level differences are shown above.";
        }

        if (string.Equals(item.FieldName, "Output group", StringComparison.OrdinalIgnoreCase))
        {
            return $"The point's stored OutputGroup value changed from {oldValue} to {newValue}. " +
                   "This may have been assigned automatically by ConfigTool when the device type or point capabilities changed, even if the output group was not edited directly.";
        }

        return $"The stored {item.FieldName.ToLowerInvariant()} value changed from {oldValue} to {newValue}.";
    }

    private void UpdateHeaders()
    {
        // Empty paths show placeholder text; GetMetadata returns empty text for them.
        BaselineHeader.FileName = string.IsNullOrWhiteSpace(_baselinePath)
            ? "No baseline file selected" : Path.GetFileName(_baselinePath);
        BaselineHeader.FilePath = _baselinePath;
        BaselineHeader.Metadata = GetMetadata(_baselinePath);

        ComparedHeader.FileName = string.IsNullOrWhiteSpace(_comparedPath)
            ? "No compared file selected" : Path.GetFileName(_comparedPath);
        ComparedHeader.FilePath = _comparedPath;
        ComparedHeader.Metadata = GetMetadata(_comparedPath);
    }

    private void UpdateEmptyState()
    {
        // Items counts only the entries that pass the filter, so a filter that hides everything
        // also shows the empty text.
        EmptyText.Visibility = DiffItems.Items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    private void AutoOrderStandaloneFiles()
    {
        // Only standalone comparisons with both files chosen are reordered.
        if (_baselineProject is not null || string.IsNullOrWhiteSpace(_baselinePath) || string.IsNullOrWhiteSpace(_comparedPath))
        {
            return;
        }

        // Present the older file as the baseline.
        if (File.GetLastWriteTime(_baselinePath) > File.GetLastWriteTime(_comparedPath))
        {
            (_baselinePath, _comparedPath) = (_comparedPath, _baselinePath);
        }
    }

    /// <summary>
    /// Opens in the current file's folder when a path is set, and returns null when the user
    /// cancels.
    /// </summary>
    internal static string? SelectSkfFile(string title, string currentPath)
    {
        var dialog = new OpenFileDialog
        {
            Title = title,
            Filter = "Advanced MxPro SKF Files (*.skf)|*.skf|All Files (*.*)|*.*",
            Multiselect = false
        };
        if (!string.IsNullOrWhiteSpace(currentPath))
        {
            dialog.InitialDirectory = Path.GetDirectoryName(currentPath);
        }

        return dialog.ShowDialog() == true ? dialog.FileName : null;
    }

    private static string GetMetadata(string path)
    {
        // A missing or blank path gives empty metadata; otherwise the write time is shown as
        // day/month/year with 24-hour time.
        if (!File.Exists(path)) return string.Empty;
        return $"Modified {File.GetLastWriteTime(path):dd/MM/yyyy HH:mm}";
    }

    /// <summary>
    /// Plain holder of restorable page state; instances are held by the static fields, not by the
    /// page.
    /// </summary>
    private sealed class SessionState
    {
        public string BaselinePath { get; set; } = string.Empty;
        public string ComparedPath { get; set; } = string.Empty;
        public SkfComparisonResult? Result { get; set; }
        public int CategoryIndex { get; set; }
        public string SearchText { get; set; } = string.Empty;
    }
}
