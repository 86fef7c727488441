/*
 * Edits one logic designer document in place. It holds the document and the selected sheet,
 * rebuilds a grid of buttons, causes by effects, whenever a sheet is shown, and writes each edit
 * straight into the document's objects while marking it unsaved. New and Open hand the loaded
 * document to the session service, which returns the page to navigate to. The unsaved flag drives
 * the status text and the Yes/No/Cancel prompt shown before replacement or closing. A guard flag
 * stops the notes box and scroll viewer from reacting while a sheet is being shown.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using BelvoTec.Studio.Models;
using BelvoTec.Studio.Services;
using Microsoft.Win32;

namespace BelvoTec.Studio.Views;

/// <summary>
/// Edits one logic designer document: its sheets, each sheet's cause-and-effect matrix and notes.
/// </summary>
public partial class LogicDesignerPage : Page
{
    private const string DocumentFilter = "Logic Designer Documents (*.json)|*.json";
    private readonly LogicDesignerFileService _fileService = new();
    /// <summary>
    /// Never reassigned; another document is shown by navigating to the page the session service
    /// returns.
    /// </summary>
    private readonly LogicDesignerDocument _document;
    /// <summary>
    /// Always one of the document's sheets: the constructor takes the first, and only sheet
    /// selection and Add Sheet change it.
    /// </summary>
    private LogicSheet _sheet;
    /// <summary>
    /// Set by each edit and by the public marker; cleared only by a successful save.
    /// </summary>
    private bool _hasUnsavedChanges;
    /// <summary>
    /// Set while a sheet is being shown, so filling the notes and laying out the matrix neither
    /// count as edits nor overwrite the sheet's saved scroll offsets.
    /// </summary>
    private bool _isShowingSheet;

    /// <summary>
    /// A null document starts a new, unsaved one.
    /// </summary>
    public LogicDesignerPage(LogicDesignerDocument? document)
    {
        InitializeComponent();
        _document = document ?? new LogicDesignerDocument();
        // An empty document gets a default sheet so there is always a sheet to show; adding it is
        // not itself counted as an unsaved change.
        if (_document.Sheets.Count == 0)
        {
            _document.Sheets.Add(LogicSheet.CreateDefault());
        }

        _sheet = _document.Sheets[0];
        ShowSheets();
        ShowSheet();
        UpdateDocumentText();
    }

    /// <summary>
    /// Public so code outside the page can flag the session document as changed and refresh the
    /// status text.
    /// </summary>
    public void MarkSessionDocumentUnsaved()
    {
        _hasUnsavedChanges = true;
        UpdateDocumentText();
    }

    public bool ConfirmDocumentReplacement(Window? owner) => ConfirmUnsavedChanges(owner);

    public bool ConfirmApplicationClose(Window? owner) => ConfirmUnsavedChanges(owner);

    /// <summary>
    /// Yes saves (and answers whether the save happened), No discards, Cancel keeps the document.
    /// </summary>
    private bool ConfirmUnsavedChanges(Window? owner)
    {
        // With no unsaved changes, replacement or closing goes ahead without asking.
        if (!_hasUnsavedChanges) return true;
        var message = $"Save changes to \"{_document.Title}\"?";
        var answer = owner is null
            ? MessageBox.Show(message, "Logic Designer", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning)
            : MessageBox.Show(owner, message, "Logic Designer", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
        return answer switch
        {
            MessageBoxResult.Yes => Save(),
            MessageBoxResult.No => true,
            _ => false
        };
    }

    private void New_Click(object sender, RoutedEventArgs e)
    {
        // Either a cancelled title prompt or a cancelled save dialog stops before the file service
        // is called.
        var title = Prompt("New Logic Document", "Document title:", new LogicDesignerDocument().Title, "Create");
        if (title is null) return;
        var dialog = new SaveFileDialog { Title = "Create Logic Designer Document", Filter = DocumentFilter, FileName = FileNameFor(title, ".json") };
        if (dialog.ShowDialog() != true) return;

        try
        {
            // A failure is only reported; this page keeps its current document.
            OpenInSession(_fileService.CreateNew(title, dialog.FileName));
        }
        catch (Exception ex)
        {
            ShowError("The document could not be created.", ex);
        }
    }

    private void Open_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new OpenFileDialog { Title = "Open Logic Designer Document", Filter = DocumentFilter };
        if (dialog.ShowDialog() != true) return;

        try
        {
            OpenInSession(_fileService.Open(dialog.FileName));
        }
        catch (Exception ex)
        {
            ShowError("The document could not be opened.", ex);
        }
    }

    private void OpenInSession(LogicDesignerDocument document)
    {
        // Navigation happens only when the session service reports success; NavigationService is
        // null when the page is not hosted by a navigator.
        if (LogicDesignerSessionService.TryOpenDocument(document, Window.GetWindow(this), out var page))
        {
            NavigationService?.Navigate(page);
        }
    }

    private void Save_Click(object sender, RoutedEventArgs e) => Save();

    private void SaveAs_Click(object sender, RoutedEventArgs e) => SaveAs();

    /// <summary>
    /// A document without a file yet is saved through Save As.
    /// </summary>
    private bool Save() => _document.FilePath is null ? SaveAs() : SaveTo(_document.FilePath);

    private bool SaveAs()
    {
        var dialog = new SaveFileDialog { Title = "Save Logic Designer Document", Filter = DocumentFilter, FileName = FileNameFor(_document.Title, ".json") };
        // A cancelled dialog returns false without calling SaveTo, so a save-on-close prompt
        // answered Yes then keeps the document open.
        return dialog.ShowDialog() == true && SaveTo(dialog.FileName);
    }

    private bool SaveTo(string path)
    {
        try
        {
            _fileService.Save(_document, path);
            // The flag is cleared only after the file service returns without throwing.
            _hasUnsavedChanges = false;
            UpdateDocumentText();
            return true;
        }
        catch (Exception ex)
        {
            ShowError("The document could not be saved.", ex);
            return false;
        }
    }

    private void ExportExcel_Click(object sender, RoutedEventArgs e)
    {
        // Exporting does not touch the unsaved flag; only Save and Save As clear it.
        var path = ExportPathService.Resolve("Export Logic Designer to Excel", "Excel Workbook (*.xlsx)|*.xlsx", FileNameFor(_document.Title, ".xlsx"));
        if (path is null) return;

        try
        {
            _fileService.ExportToExcel(_document, path);
            ExportCompletionService.HandleSuccessfulExport("logic designer workbook", path);
        }
        catch (Exception ex)
        {
            ShowError("The workbook could not be exported.", ex);
        }
    }

    private void SheetSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Ignores the null selection raised when ShowSheets clears the source and the reselection
        // of the current sheet that follows, so refreshing the selector does not rebuild the
        // matrix.
        if (SheetSelector.SelectedItem is not LogicSheet sheet || sheet == _sheet) return;
        _sheet = sheet;
        ShowSheet();
    }

    private void AddSheet_Click(object sender, RoutedEventArgs e)
    {
        // The suggested name counts existing sheets plus one, so a third sheet is offered "Sheet
        // 3"; duplicate names are accepted.
        var name = Prompt("Add Sheet", "Sheet name:", $"Sheet {_document.Sheets.Count + 1}", "Add");
        if (name is null) return;
        var sheet = LogicSheet.CreateDefault();
        sheet.Name = name;
        _document.Sheets.Add(sheet);
        // The new sheet is made current before ShowSheets so the selector selects it.
        _sheet = sheet;
        ShowSheets();
        ShowSheet();
        MarkSessionDocumentUnsaved();
    }

    private void RenameSheet_Click(object sender, RoutedEventArgs e)
    {
        var name = Prompt("Rename Sheet", "Sheet name:", _sheet.Name);
        if (name is null) return;
        _sheet.Name = name;
        // Renaming refreshes only the selector; the matrix is not rebuilt.
        ShowSheets();
        MarkSessionDocumentUnsaved();
    }

    private void AddCause_Click(object sender, RoutedEventArgs e)
    {
        var description = Prompt("Add Cause", "Cause description:", string.Empty, "Add");
        if (description is null) return;
        _sheet.Causes.Add(new LogicCause { Description = description });
        ShowSheet();
        MarkSessionDocumentUnsaved();
    }

    private void AddEffect_Click(object sender, RoutedEventArgs e)
    {
        var description = Prompt("Add Effect", "Effect description:", string.Empty, "Add");
        if (description is null) return;
        _sheet.Effects.Add(new LogicEffect { Description = description });
        ShowSheet();
        MarkSessionDocumentUnsaved();
    }

    private void NotesBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (_isShowingSheet) return;
        _sheet.Notes = NotesBox.Text;
        MarkSessionDocumentUnsaved();
    }

    private void MatrixScroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        // Scroll offsets are kept per sheet but are not marked as an unsaved change.
        if (_isShowingSheet) return;
        _sheet.VerticalScrollOffset = e.VerticalOffset;
        _sheet.HorizontalScrollOffset = e.HorizontalOffset;
    }

    /// <summary>
    /// Setting the source again makes the selector show added and renamed sheets.
    /// </summary>
    private void ShowSheets()
    {
        // Clearing the source first forces the selector to read the list again.
        SheetSelector.ItemsSource = null;
        SheetSelector.ItemsSource = _document.Sheets;
        SheetSelector.SelectedItem = _sheet;
    }

    /// <summary>
    /// Builds the selected sheet's matrix, causes down and effects across, with the sheet's own
    /// column widths and header height, then restores its scroll offsets once it is laid out.
    /// </summary>
    private void ShowSheet()
    {
        // Set here and cleared in the queued callback below, so it covers the notes TextChanged
        // raised just below and the scroll events raised during layout.
        _isShowingSheet = true;
        NotesBox.Text = _sheet.Notes;
        var grid = new Grid();
        // Column 0 holds cause descriptions and row 0 the effect headers; effects fill columns 1
        // and up, causes rows 1 and up.
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(_sheet.CauseColumnWidth) });
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(_sheet.HeaderHeight) });
        foreach (var effect in _sheet.Effects)
        {
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(_sheet.EffectColumnWidth) });
            // Each effect's header goes in row 0 of the column just added, rotated to read bottom
            // to top.
            AddToGrid(grid, new TextBlock
            {
                Text = effect.Description,
                LayoutTransform = new RotateTransform(-90),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new Thickness(0, 0, 0, 4)
            }, 0, grid.ColumnDefinitions.Count - 1);
        }

        foreach (var cause in _sheet.Causes)
        {
            // Cause rows use the effect column width as their height, so matrix cells are square,
            // for example 30 by 30 when that width is 30.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(_sheet.EffectColumnWidth) });
            var row = grid.RowDefinitions.Count - 1;
            AddToGrid(grid, new TextBlock { Text = cause.Description, VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis }, row, 0);
            for (var column = 1; column <= _sheet.Effects.Count; column++)
            {
                var effect = _sheet.Effects[column - 1];
                // The cause and effect pair travels in Tag so Cell_Click can find the cell's
                // action.
                var cell = new Button { Tag = (cause, effect), FontWeight = FontWeights.Bold };
                cell.Click += Cell_Click;
                ShowAction(cell, FindAction(cause, effect)?.Action);
                AddToGrid(grid, cell, row, column);
            }
        }

        MatrixScroll.Content = grid;
        // Loaded priority runs after layout, when the new grid's extent is known, so the stored
        // offsets can be reached; clearing the guard here keeps the restore from overwriting them.
        Dispatcher.BeginInvoke(DispatcherPriority.Loaded, () =>
        {
            MatrixScroll.ScrollToVerticalOffset(_sheet.VerticalScrollOffset);
            MatrixScroll.ScrollToHorizontalOffset(_sheet.HorizontalScrollOffset);
            _isShowingSheet = false;
        });
    }

    /// <summary>
    /// Steps the cell to the next action; after the last one the cell is cleared.
    /// </summary>
    private void Cell_Click(object sender, RoutedEventArgs e)
    {
        var cell = (Button)sender;
        var (cause, effect) = ((LogicCause, LogicEffect))cell.Tag;
        var action = FindAction(cause, effect);
        // Next is given the cell's current code, or null for an empty cell.
        var next = LogicActionDefinitions.Next(action?.Action);
        if (next is null)
        {
            // Removes every entry for this cause and effect, not only the last one shown.
            _sheet.Actions.RemoveAll(item => item.CauseId == cause.Id && item.EffectId == effect.Id);
        }
        else if (action is null)
        {
            _sheet.Actions.Add(new LogicAction { CauseId = cause.Id, EffectId = effect.Id, Action = next.Code });
        }
        else
        {
            // Changes the last matching entry, the one the cell displays; any earlier entries for
            // the pair stay as they are.
            action.Action = next.Code;
        }

        // Only this cell is redrawn; the grid is not rebuilt.
        ShowAction(cell, next?.Code);
        MarkSessionDocumentUnsaved();
    }

    /// <summary>
    /// As in the Excel export, the last action listed for a cause and effect is the cell's action.
    /// </summary>
    private LogicAction? FindAction(LogicCause cause, LogicEffect effect) =>
        _sheet.Actions.LastOrDefault(item => item.CauseId == cause.Id && item.EffectId == effect.Id);

    /// <summary>
    /// A known action shows its symbol in its colours; an unknown code shows as stored.
    /// </summary>
    private static void ShowAction(Button cell, string? code)
    {
        var definition = LogicActionDefinitions.FindByCode(code);
        cell.Content = definition?.Symbol ?? code;
        cell.ToolTip = definition?.Name;
        // The colours come from the definition's hex strings, converted on each call; without a
        // definition the cell is white with black text.
        cell.Background = definition is null ? Brushes.White : (Brush)new BrushConverter().ConvertFromString(definition.BackgroundHex)!;
        cell.Foreground = definition is null ? Brushes.Black : (Brush)new BrushConverter().ConvertFromString(definition.ForegroundHex)!;
    }

    private static void AddToGrid(Grid grid, UIElement element, int row, int column)
    {
        Grid.SetRow(element, row);
        Grid.SetColumn(element, column);
        grid.Children.Add(element);
    }

    private string? Prompt(string title, string prompt, string initialValue, string acceptText = "Rename")
    {
        var dialog = new TextPromptDialog(title, prompt, initialValue, acceptText) { Owner = Window.GetWindow(this) };
        // Null when the prompt is cancelled, which each caller treats as doing nothing.
        return dialog.ShowDialog() == true ? dialog.Value : null;
    }

    private void UpdateDocumentText()
    {
        // For example "Fire plan · not saved yet · unsaved changes" before a new document's first
        // save.
        DocumentText.Text = _document.Title +
            (_document.FilePath is null ? " · not saved yet" : " · " + _document.FilePath) +
            (_hasUnsavedChanges ? " · unsaved changes" : string.Empty);
    }

    /// <summary>
    /// A title such as "Intelligent matrix / logic designer" holds characters a file name cannot.
    /// </summary>
    private static string FileNameFor(string title, string extension) =>
        string.Concat(title.Split(Path.GetInvalidFileNameChars())) + extension;

    private static void ShowError(string message, Exception ex)
    {
        // No owner window is passed, so the box is not tied to the main window.
        MessageBox.Show(message + "\n\n" + ex.Message, "Logic Designer", MessageBoxButton.OK, MessageBoxImage.Error);
    }
}
