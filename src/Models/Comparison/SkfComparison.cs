/*
 * Holds the result of comparing a baseline SKF file with a compared one. A result carries the two
 * paths, their optional modified times and a collection of items. Each item has a change status,
 * descriptive text and optional per-field changes. The counts and the summary are worked out from
 * Items every time they are read, so they always match what the collection holds at that moment.
 */
using System.Collections.ObjectModel;
using System.IO;
using BelvoTec.Studio.Controls.Comparison;

namespace BelvoTec.Studio.Models.Comparison;

public sealed class SkfComparisonResult
{
    public string BaselinePath { get; set; } = string.Empty;
    public string ComparedPath { get; set; } = string.Empty;
    public ObservableCollection<SkfComparisonItem> Items { get; set; } = new();

    /// <summary>
    /// When the path is null, empty or whitespace, this returns a fixed label; otherwise it returns
    /// only the file-name part, so "C:\a\panel.skf" gives "panel.skf".
    /// </summary>
    public string BaselineFileName => string.IsNullOrWhiteSpace(BaselinePath) ? "Baseline SKF" : Path.GetFileName(BaselinePath);
    public string ComparedFileName => string.IsNullOrWhiteSpace(ComparedPath) ? "Compared SKF" : Path.GetFileName(ComparedPath);
    public DateTime? BaselineModified { get; set; }
    public DateTime? ComparedModified { get; set; }
    /// <summary>
    /// Puts the day before the month and uses a 24-hour clock. In .NET custom formats "/" becomes
    /// the current culture's date separator. The string is empty when no time is set.
    /// </summary>
    public string BaselineMetadata => BaselineModified.HasValue ? $"Modified {BaselineModified.Value:dd/MM/yyyy HH:mm}" : string.Empty;
    public string ComparedMetadata => ComparedModified.HasValue ? $"Modified {ComparedModified.Value:dd/MM/yyyy HH:mm}" : string.Empty;
    /// <summary>
    /// Each count scans the whole of Items on every read; nothing is cached.
    /// </summary>
    public int AddedCount => Items.Count(item => item.Status == DiffChangeKind.Added);
    public int RemovedCount => Items.Count(item => item.Status == DiffChangeKind.Removed);
    public int ModifiedCount => Items.Count(item => item.Status == DiffChangeKind.Modified);
    public int MovedCount => Items.Count(item => item.Status == DiffChangeKind.Moved);
    public int UnchangedCount => Items.Count(item => item.Status == DiffChangeKind.Unchanged);
    /// <summary>
    /// Unchanged items are left out, so 2 added, 1 removed, 3 modified and 1 moved give 7.
    /// </summary>
    public int ChangeCount => AddedCount + RemovedCount + ModifiedCount + MovedCount;
    /// <summary>
    /// Moved items add to the total but have no segment of their own, so the example above reads "7
    /// changes · 2 added · 1 removed · 3 modified".
    /// </summary>
    public string Summary => $"{ChangeCount} changes · {AddedCount} added · {RemovedCount} removed · {ModifiedCount} modified";
}

public sealed class SkfComparisonItem
{
    public DiffChangeKind Status { get; set; }
    public string Category { get; set; } = string.Empty;
    public string FieldName { get; set; } = string.Empty;
    public string Path { get; set; } = string.Empty;
    public string OldValue { get; set; } = string.Empty;
    public string NewValue { get; set; } = string.Empty;
    public string OldDetail { get; set; } = string.Empty;
    public string NewDetail { get; set; } = string.Empty;
    public List<SkfFieldChange> Changes { get; set; } = new();
    public int FieldChangeCount => Changes.Count;
    /// <summary>
    /// Joins every text field and each field change's name and values with spaces, then lower-cases
    /// the result with invariant rules, so matching it against a lower-cased term ignores case.
    /// </summary>
    public string SearchText =>
        $"{Category} {FieldName} {Path} {OldValue} {NewValue} {OldDetail} {NewDetail} {string.Join(' ', Changes.Select(change => $"{change.FieldName} {change.OldValue} {change.NewValue}"))}".ToLowerInvariant();
}

public sealed class SkfFieldChange
{
    public string FieldName { get; set; } = string.Empty;
    public string OldValue { get; set; } = string.Empty;
    public string NewValue { get; set; } = string.Empty;
}
