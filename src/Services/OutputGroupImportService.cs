using BelvoTec.Studio.Models;

namespace BelvoTec.Studio.Services;

/// <summary>
/// Builds a project's output groups from the OutputGroups and OutputGroupLines tables of its source
/// SKF file, with each line's target resolved against the project's points.
/// </summary>
public sealed class OutputGroupImportService
{
    public List<MxProOutputGroup> Import(FireProject project)
    {
        var groupRows = FireProjectFileService.ReadTable<MxProOutputGroup>(project.SourceFilePath, "OutputGroups");
        var lineRows = FireProjectFileService.ReadTable<MxProOutputGroupLine>(project.SourceFilePath, "OutputGroupLines");
        foreach (var line in lineRows)
        {
            ResolveTarget(line, project);
        }

        // A group pair found only in the lines table still becomes a group, without text.
        return groupRows.Select(group => (group.NetworkAddress, group.GroupNumber))
            .Union(lineRows.Select(line => (line.NetworkAddress, line.GroupNumber)))
            .Order()
            .Select(key =>
            {
                var row = groupRows.FirstOrDefault(group => (group.NetworkAddress, group.GroupNumber) == key);
                return new MxProOutputGroup
                {
                    NetworkAddress = key.NetworkAddress,
                    GroupNumber = key.GroupNumber,
                    UsedFor = row?.UsedFor ?? 0,
                    GroupText = row?.GroupText ?? string.Empty,
                    Lines = lineRows
                        .Where(line => (line.NetworkAddress, line.GroupNumber) == key)
                        .OrderBy(line => line.GroupLineNumber)
                        .ToList()
                };
            })
            .ToList();
    }

    /// <summary>
    /// The target is the cause: a point line takes that point's details, and a zone line applies to
    /// the loop devices in its zone range (a single zone where ZoneTo is not above ZoneFrom).
    /// </summary>
    private static void ResolveTarget(MxProOutputGroupLine line, FireProject project)
    {
        if (line.PointLoopAddress > 0)
        {
            var point = project.AllPoints.FirstOrDefault(item =>
                item.NetworkAddress == line.PointNetworkAddress &&
                item.LoopNumber == line.PointLoopNumber &&
                item.LoopAddress == line.PointLoopAddress &&
                item.SubAddress == line.PointSubAddress);
            if (point is null)
            {
                return;
            }

            line.PointLocation = point.Location;
            line.PointDeviceType = point.DeviceTypeName;
            line.PointCategory = point.DeviceCategory;
            line.PointZoneNumber = point.ZoneNumber;
            line.ApplicableDevices = [point];
            return;
        }

        if (line.IsZoneTarget)
        {
            var lastZone = Math.Max(line.ZoneFrom, line.ZoneTo);
            line.ApplicableDevices = project.DevicePoints
                .Where(point => point.ZoneNumber >= line.ZoneFrom && point.ZoneNumber <= lastZone)
                .ToList();
        }
    }
}
