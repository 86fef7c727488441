/*
 * Loads two fire-panel projects, either from two source files or from an in-memory project and one
 * file, and produces a flat list of their differences. CompareProjects first fills in missing
 * device points and output groups on both projects, which mutates them, including a caller's
 * baseline. It then runs four comparers: totals, devices, zones and output groups. Each comparer
 * matches entries by key and emits Added or Removed for keys found on one side only, and Modified
 * for any field that differs under ordinal comparison. The merged list is sorted by category, path
 * and field, then wrapped in an observable collection.
 */
using System.Collections.ObjectModel;
using System.IO;
using BelvoTec.Studio.Controls.Comparison;
using BelvoTec.Studio.Models;
using BelvoTec.Studio.Models.Comparison;

namespace BelvoTec.Studio.Services.Comparison;

/// <summary>
/// Builds first-pass SKF comparison results by comparing normalized project data rather
/// than raw workbook cells. This keeps the UI stable even when source workbook layouts
/// differ across MxPro versions or project generations.
/// </summary>
public sealed class SkfComparisonService
{
    /// <summary>
    /// Each comparison service instance creates and owns its own loader and output-group importer.
    /// </summary>
    private readonly FireProjectFileService _projectFileService = new();
    private readonly OutputGroupImportService _outputGroupImportService = new();

    /// <summary>
    /// Unless preserveOrder is set, the file with the later write time becomes the compared side.
    /// For example, if the first file was saved after the second, the two paths are swapped and the
    /// second becomes the baseline.
    /// </summary>
    public SkfComparisonResult CompareFiles(string firstFilePath, string secondFilePath, bool preserveOrder = false)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(firstFilePath);
        ArgumentException.ThrowIfNullOrWhiteSpace(secondFilePath);

        var baselinePath = firstFilePath;
        var comparedPath = secondFilePath;

        // The comparison is strict, so files with equal write times keep the argument order.
        if (!preserveOrder && File.GetLastWriteTime(firstFilePath) > File.GetLastWriteTime(secondFilePath))
        {
            (baselinePath, comparedPath) = (secondFilePath, firstFilePath);
        }

        var oldProject = _projectFileService.CreateFromSource(baselinePath);
        var newProject = _projectFileService.CreateFromSource(comparedPath);

        return CompareProjects(oldProject, newProject, baselinePath, comparedPath);
    }

    /// <summary>
    /// The baseline is used as given and never reloaded; its SourceFilePath serves only as the
    /// label and timestamp source in the result.
    /// </summary>
    public SkfComparisonResult CompareProjectToFile(FireProject baselineProject, string comparedFilePath)
    {
        ArgumentNullException.ThrowIfNull(baselineProject);
        ArgumentException.ThrowIfNullOrWhiteSpace(comparedFilePath);

        var comparedProject = _projectFileService.CreateFromSource(comparedFilePath);
        return CompareProjects(
            baselineProject,
            comparedProject,
            baselineProject.SourceFilePath,
            comparedFilePath);
    }

    private SkfComparisonResult CompareProjects(
        FireProject baseline,
        FireProject compared,
        string baselinePath,
        string comparedPath)
    {
        // Both projects must be prepared before any comparer runs, so that device and output-group
        // lists exist on both sides; otherwise a project with no groups would report every group
        // as added or removed.
        PrepareProjectForComparison(baseline);
        PrepareProjectForComparison(compared);

        var items = new List<SkfComparisonItem>();

        CompareProjectTotals(items, baseline, compared);
        CompareDevices(items, baseline, compared);
        CompareZones(items, baseline, compared);
        CompareOutputGroups(items, baseline, compared);

        // Timestamps are null when a path no longer exists. The final sort uses string order, so
        // Category groups come out as Devices, Output Groups, Summary, then Zones. Paths also sort
        // as text, so "Zone 10" lands before "Zone 2" even though CompareZones walks zones in key
        // order.
        return new SkfComparisonResult
        {
            BaselinePath = baselinePath,
            ComparedPath = comparedPath,
            BaselineModified = File.Exists(baselinePath) ? File.GetLastWriteTime(baselinePath) : null,
            ComparedModified = File.Exists(comparedPath) ? File.GetLastWriteTime(comparedPath) : null,
            Items = new ObservableCollection<SkfComparisonItem>(items
                .OrderBy(item => item.Category)
                .ThenBy(item => item.Path)
                .ThenBy(item => item.FieldName))
        };
    }

    /// <summary>
    /// Falls back to AllPoints as a copied list when DevicePoints is empty. It imports output
    /// groups whenever none are present, so a project that genuinely has none triggers an import on
    /// every comparison.
    /// </summary>
    private void PrepareProjectForComparison(FireProject project)
    {
        if (project.DevicePoints.Count == 0 && project.AllPoints.Count > 0)
        {
            project.DevicePoints = project.AllPoints.ToList();
        }

        if (project.OutputGroups.Count == 0)
        {
            project.OutputGroups = _outputGroupImportService.Import(project);
        }
    }

    /// <summary>
    /// Counts are compared as text, so a change from 120 to 118 loop points yields one Modified row
    /// under "Project totals".
    /// </summary>
    private static void CompareProjectTotals(
        ICollection<SkfComparisonItem> items,
        FireProject oldProject,
        FireProject newProject)
    {
        AddIfChanged(items, "Summary", "Loop points", "Project totals", oldProject.LoopPointCount.ToString(), newProject.LoopPointCount.ToString());
        AddIfChanged(items, "Summary", "Loop devices", "Project totals", oldProject.LoopDeviceCount.ToString(), newProject.LoopDeviceCount.ToString());
        AddIfChanged(items, "Summary", "Used zones", "Project totals", oldProject.ZoneCount.ToString(), newProject.ZoneCount.ToString());
        AddIfChanged(items, "Summary", "Output groups", "Project totals", oldProject.OutputGroupCount.ToString(), newProject.OutputGroupCount.ToString());
    }

    private static void CompareDevices(
        ICollection<SkfComparisonItem> items,
        FireProject oldProject,
        FireProject newProject)
    {
        // Points sharing a key are collapsed to their first occurrence, so later duplicates are
        // never compared and cannot make the dictionary throw.
        var oldPoints = oldProject.DevicePoints.GroupBy(DeviceKey).ToDictionary(group => group.Key, group => group.First());
        var newPoints = newProject.DevicePoints.GroupBy(DeviceKey).ToDictionary(group => group.Key, group => group.First());

        // Union yields old keys and then the keys that are new only; this iteration order is
        // irrelevant because CompareProjects re-sorts everything.
        foreach (var key in oldPoints.Keys.Union(newPoints.Keys))
        {
            oldPoints.TryGetValue(key, out var oldPoint);
            newPoints.TryGetValue(key, out var newPoint);
            // The key came from at least one dictionary, so whichever point is missing, the other
            // is non-null here.
            var path = oldPoint is not null ? DevicePath(oldPoint) : DevicePath(newPoint!);

            if (oldPoint is null && newPoint is not null)
            {
                items.Add(new SkfComparisonItem
                {
                    Category = "Devices",
                    FieldName = "Device",
                    Path = path,
                    NewValue = DeviceSummary(newPoint),
                    NewDetail = newPoint.Location,
                    Status = DiffChangeKind.Added
                });
                continue;
            }

            if (oldPoint is not null && newPoint is null)
            {
                items.Add(new SkfComparisonItem
                {
                    Category = "Devices",
                    FieldName = "Device",
                    Path = path,
                    OldValue = DeviceSummary(oldPoint),
                    OldDetail = oldPoint.Location,
                    Status = DiffChangeKind.Removed
                });
                continue;
            }

            // Both points exist at this point, because the one-sided cases have already continued.
            CompareDevice(items, oldPoint!, newPoint!, path);
        }
    }

    private static void CompareDevice(
        ICollection<SkfComparisonItem> items,
        MxProPoint oldPoint,
        MxProPoint newPoint,
        string path)
    {
        // Field differences are gathered into a single Modified item per device instead of one
        // item per field, unlike zones and output groups.
        var changes = new List<SkfFieldChange>();
        AddFieldChange(changes, "Location text", oldPoint.Location, newPoint.Location);
        AddFieldChange(changes, "Device type", oldPoint.DeviceTypeName, newPoint.DeviceTypeName);
        AddFieldChange(changes, "Category", oldPoint.DeviceCategory, newPoint.DeviceCategory);
        AddFieldChange(changes, "Zone", oldPoint.ZoneNumber.ToString(), newPoint.ZoneNumber.ToString());
        AddFieldChange(changes, "Input action", oldPoint.InputActionText, newPoint.InputActionText);
        AddFieldChange(changes, "Output group", oldPoint.OutputGroupText, newPoint.OutputGroupText);
        AddFieldChange(changes, "Double knock", oldPoint.DoubleKnockText, newPoint.DoubleKnockText);

        // A device whose seven compared fields all match produces no item.
        if (changes.Count == 0)
        {
            return;
        }

        items.Add(new SkfComparisonItem
        {
            Category = "Devices",
            FieldName = "Device",
            Path = path,
            OldValue = DeviceSummary(oldPoint),
            NewValue = DeviceSummary(newPoint),
            OldDetail = oldPoint.Location,
            NewDetail = newPoint.Location,
            Status = DiffChangeKind.Modified,
            Changes = changes
        });
    }

    private static void CompareZones(
        ICollection<SkfComparisonItem> items,
        FireProject oldProject,
        FireProject newProject)
    {
        // ToDictionary throws on a repeated zone number, so duplicate zones abort the whole
        // comparison instead of collapsing as devices do.
        var oldZones = oldProject.Zones.ToDictionary(item => item.ZoneNumber, item => item);
        var newZones = newProject.Zones.ToDictionary(item => item.ZoneNumber, item => item);

        // Zone keys are visited in their natural order, although the final sort in CompareProjects
        // decides the displayed order.
        foreach (var zoneNumber in oldZones.Keys.Union(newZones.Keys).Order())
        {
            oldZones.TryGetValue(zoneNumber, out var oldZone);
            newZones.TryGetValue(zoneNumber, out var newZone);
            var path = $"Zone {zoneNumber}";

            if (oldZone is null && newZone is not null)
            {
                items.Add(new SkfComparisonItem
                {
                    Category = "Zones",
                    FieldName = "Zone",
                    Path = path,
                    NewValue = newZone.ZoneText,
                    Status = DiffChangeKind.Added
                });
                continue;
            }

            if (oldZone is not null && newZone is null)
            {
                items.Add(new SkfComparisonItem
                {
                    Category = "Zones",
                    FieldName = "Zone",
                    Path = path,
                    OldValue = oldZone.ZoneText,
                    Status = DiffChangeKind.Removed
                });
                continue;
            }

            // A zone found on both sides can yield up to three separate Modified items: one each
            // for text, loop points and physical devices.
            AddIfChanged(items, "Zones", "Zone text", path, oldZone!.ZoneText, newZone!.ZoneText);
            AddIfChanged(items, "Zones", "Loop points", path, oldZone.LoopPointCount.ToString(), newZone.LoopPointCount.ToString());
            AddIfChanged(items, "Zones", "Physical devices", path, oldZone.PhysicalDeviceCount.ToString(), newZone.PhysicalDeviceCount.ToString());
        }
    }

    private static void CompareOutputGroups(
        ICollection<SkfComparisonItem> items,
        FireProject oldProject,
        FireProject newProject)
    {
        // Groups are keyed by panel and group number; a repeated key makes ToDictionary throw.
        var oldGroups = oldProject.OutputGroups.ToDictionary(OutputGroupKey, item => item);
        var newGroups = newProject.OutputGroups.ToDictionary(OutputGroupKey, item => item);

        foreach (var key in oldGroups.Keys.Union(newGroups.Keys))
        {
            oldGroups.TryGetValue(key, out var oldGroup);
            newGroups.TryGetValue(key, out var newGroup);
            var path = oldGroup is not null ? OutputGroupPath(oldGroup) : OutputGroupPath(newGroup!);

            if (oldGroup is null && newGroup is not null)
            {
                items.Add(new SkfComparisonItem
                {
                    Category = "Output Groups",
                    FieldName = "Output group",
                    Path = path,
                    NewValue = newGroup.DisplayName,
                    NewDetail = $"{newGroup.LineCount} lines",
                    Status = DiffChangeKind.Added
                });
                continue;
            }

            if (oldGroup is not null && newGroup is null)
            {
                items.Add(new SkfComparisonItem
                {
                    Category = "Output Groups",
                    FieldName = "Output group",
                    Path = path,
                    OldValue = oldGroup.DisplayName,
                    OldDetail = $"{oldGroup.LineCount} lines",
                    Status = DiffChangeKind.Removed
                });
                continue;
            }

            // Group-level text and line count are checked first, then each line is compared
            // individually under the same group path.
            AddIfChanged(items, "Output Groups", "Group text", path, oldGroup!.GroupText, newGroup!.GroupText);
            AddIfChanged(items, "Output Groups", "Line count", path, oldGroup.LineCount.ToString(), newGroup.LineCount.ToString());
            CompareOutputGroupLines(items, oldGroup, newGroup, path);
        }
    }

    private static void CompareOutputGroupLines(
        ICollection<SkfComparisonItem> items,
        MxProOutputGroup oldGroup,
        MxProOutputGroup newGroup,
        string groupPath)
    {
        var oldLines = oldGroup.Lines.ToDictionary(item => item.GroupLineNumber, item => item);
        var newLines = newGroup.Lines.ToDictionary(item => item.GroupLineNumber, item => item);

        foreach (var lineNumber in oldLines.Keys.Union(newLines.Keys).Order())
        {
            oldLines.TryGetValue(lineNumber, out var oldLine);
            newLines.TryGetValue(lineNumber, out var newLine);
            var path = $"{groupPath} / Line {lineNumber}";

            if (oldLine is null && newLine is not null)
            {
                items.Add(new SkfComparisonItem
                {
                    Category = "Output Groups",
                    FieldName = "Group line",
                    Path = path,
                    NewValue = newLine.TargetReference,
                    NewDetail = newLine.Description,
                    Status = DiffChangeKind.Added
                });
                continue;
            }

            if (oldLine is not null && newLine is null)
            {
                items.Add(new SkfComparisonItem
                {
                    Category = "Output Groups",
                    FieldName = "Group line",
                    Path = path,
                    OldValue = oldLine.TargetReference,
                    OldDetail = oldLine.Description,
                    Status = DiffChangeKind.Removed
                });
                continue;
            }

            AddIfChanged(items, "Output Groups", "Target", path, oldLine!.TargetReference, newLine!.TargetReference);
            AddIfChanged(items, "Output Groups", "Description", path, oldLine.Description, newLine.Description);
            // Operation and PointCriteria are compared through their ToString text, so only
            // differences visible in that text are reported.
            AddIfChanged(items, "Output Groups", "Operation", path, oldLine.Operation.ToString(), newLine.Operation.ToString());
            AddIfChanged(items, "Output Groups", "Criteria", path, oldLine.PointCriteria.ToString(), newLine.PointCriteria.ToString());
        }
    }

    /// <summary>
    /// Ordinal equality means a case-only change counts as modified. Two nulls compare equal, but
    /// null and an empty string do not.
    /// </summary>
    private static void AddIfChanged(
        ICollection<SkfComparisonItem> items,
        string category,
        string field,
        string path,
        string oldValue,
        string newValue)
    {
        if (string.Equals(oldValue, newValue, StringComparison.Ordinal))
        {
            return;
        }

        items.Add(new SkfComparisonItem
        {
            Category = category,
            FieldName = field,
            Path = path,
            OldValue = oldValue,
            NewValue = newValue,
            Status = DiffChangeKind.Modified
        });
    }

    /// <summary>
    /// Uses the same ordinal rule as AddIfChanged, but appends to a device's change list instead of
    /// the result items.
    /// </summary>
    private static void AddFieldChange(
        ICollection<SkfFieldChange> changes,
        string fieldName,
        string oldValue,
        string newValue)
    {
        if (string.Equals(oldValue, newValue, StringComparison.Ordinal))
        {
            return;
        }

        changes.Add(new SkfFieldChange
        {
            FieldName = fieldName,
            OldValue = oldValue,
            NewValue = newValue
        });
    }

    /// <summary>
    /// Joins panel, loop, loop address and sub-address; for example panel 1, loop 2, address 15,
    /// sub-address 0 gives "1:2:15:0".
    /// </summary>
    private static string DeviceKey(MxProPoint point) =>
        $"{point.NetworkAddress}:{point.LoopNumber}:{point.LoopAddress}:{point.SubAddress}";

    /// <summary>
    /// The display path uses PointReference, not the key fields, so it is a label only and plays no
    /// part in matching.
    /// </summary>
    private static string DevicePath(MxProPoint point) =>
        $"Panel {point.NetworkAddress} / Loop {point.LoopNumber} / Address {point.PointReference}";

    private static string DeviceSummary(MxProPoint point) =>
        $"{point.DeviceTypeName} · Zone {point.ZoneNumber}";

    /// <summary>
    /// For example, panel 2 with group 14 gives the key "2:14".
    /// </summary>
    private static string OutputGroupKey(MxProOutputGroup group) =>
        $"{group.NetworkAddress}:{group.GroupNumber}";

    private static string OutputGroupPath(MxProOutputGroup group) =>
        $"Panel {group.NetworkAddress} / Output Group {group.GroupNumber}";
}
