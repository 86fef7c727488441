/*
 * Checks the comparison service against the two archives from SkfTestFiles. Items are listed by
 * category, then by path, each with a status and a summary count. The tests also check which file
 * is taken as baseline. Further tests check the counts taken when importing an archive into a
 * project, the output group import built on that project, and the device type lookup with its
 * fallback.
 */
using BelvoTec.Studio.Controls.Comparison;
using BelvoTec.Studio.Models;
using BelvoTec.Studio.Services;
using BelvoTec.Studio.Services.Comparison;

namespace BelvoTec.Studio.Tests;

public class SkfComparisonTests
{
    [Fact]
    public void CompareFiles_ListsEachDifferenceWithItsStatus()
    {
        // Passing true keeps the first argument as the baseline.
        var result = new SkfComparisonService().CompareFiles(SkfTestFiles.WriteBaseline(), SkfTestFiles.WriteCompared(), true);

        Assert.Equal(
        [
            ("Devices", "Panel 1 / Loop 1 / Address 2", "Device", DiffChangeKind.Removed),
            ("Devices", "Panel 1 / Loop 1 / Address 3", "Device", DiffChangeKind.Modified),
            ("Devices", "Panel 1 / Loop 1 / Address 4", "Device", DiffChangeKind.Added),
            ("Output Groups", "Panel 1 / Output Group 1", "Line count", DiffChangeKind.Modified),
            ("Output Groups", "Panel 1 / Output Group 1 / Line 2", "Group line", DiffChangeKind.Added),
            ("Zones", "Zone 1", "Zone text", DiffChangeKind.Modified)
        ], result.Items.Select(item => (item.Category, item.Path, item.FieldName, item.Status)));
        // Address 3 moved from zone 2 to zone 1 and was renamed, giving two field changes under
        // one item.
        Assert.Equal(["Location text", "Zone"], result.Items[1].Changes.Select(change => change.FieldName));
        // An added device's new value combines its device type with its zone.
        Assert.Equal("Soteria Open Area Sounder · Zone 2", result.Items[2].NewValue);
        Assert.Equal("Zone 2", result.Items[4].NewValue);
        Assert.Equal("6 changes · 2 added · 1 removed · 3 modified", result.Summary);
    }

    [Fact]
    public void CompareFiles_WithoutPreserveOrder_TakesTheOlderFileAsBaseline()
    {
        var older = SkfTestFiles.WriteCompared();
        var newer = SkfTestFiles.WriteBaseline();
        // Backdating the file makes it older whatever order the files were written in.
        File.SetLastWriteTime(older, DateTime.Now.AddDays(-1));

        // The newer file is passed first without the preserve flag, so the service must swap them.
        var result = new SkfComparisonService().CompareFiles(newer, older);

        Assert.Equal(older, result.BaselinePath);
        Assert.Equal(newer, result.ComparedPath);
    }

    [Fact]
    public void CompareProjectToFile_TakesTheImportedProjectAsBaseline()
    {
        // The project is imported from the baseline archive, and that archive becomes its
        // SourceFilePath.
        var project = new FireProjectFileService().CreateFromSource(SkfTestFiles.WriteBaseline());
        var compared = SkfTestFiles.WriteCompared();

        var result = new SkfComparisonService().CompareProjectToFile(project, compared);

        Assert.Equal(project.SourceFilePath, result.BaselinePath);
        Assert.Equal(compared, result.ComparedPath);
        // The result must match the file-to-file comparison.
        Assert.Equal("6 changes · 2 added · 1 removed · 3 modified", result.Summary);
    }

    [Fact]
    public void CreateFromSource_CountsDevicesZonesAndTables()
    {
        // Two twin I/O points share loop 1 address 7 on sub-addresses 1 and 2, a sounder sits at
        // address 8, and one point is on loop 0. All four are in zone 3.
        var path = SkfTestFiles.Write("Counts", new()
        {
            ["Points"] =
            [
                SkfTestFiles.Point(1, 7, 3, 325, "Twin I/O", subAddress: 1),
                SkfTestFiles.Point(1, 7, 3, 325, "Twin I/O", subAddress: 2),
                SkfTestFiles.Point(1, 8, 3, 337, "Sounder"),
                SkfTestFiles.Point(0, 1, 3, 12, "Panel")
            ],
            ["OutputGroupLines"] = [new { NetworkAddress = 1, GroupNumber = 4, GroupLineNumber = 1, ZoneFrom = 3 }],
            ["LogicStatements"] = [new { Number = 1 }]
        });

        var project = new FireProjectFileService().CreateFromSource(path);

        // Four points in total, three on a loop, and two loop devices, since addresses 7 and 8 are
        // the only distinct loop addresses.
        Assert.Equal(("Counts", 4, 3, 2, 3), (project.ProjectName, project.TotalPointCount, project.LoopPointCount, project.LoopDeviceCount, project.DeviceCount));
        // Table names follow the order of the archive entries.
        Assert.Equal(["Points", "OutputGroupLines", "LogicStatements"], project.TableNames);
        Assert.Equal((1, 1, 1), (project.OutputGroupCount, project.OutputGroupLineCount, project.LogicStatementCount));
        var zone = Assert.Single(project.Zones);
        Assert.Equal(("Zone 3", 3, 2, 2, 1, 2, 1), (zone.ZoneText, zone.LoopPointCount, zone.PhysicalDeviceCount, zone.InputCount, zone.OutputCount, zone.InterfaceCount, zone.SounderCount));

        // The single line drives zone 3, and its count of 3 matches the zone's three loop points.
        var line = Assert.Single(Assert.Single(new OutputGroupImportService().Import(project)).Lines);
        Assert.Equal(3, line.ApplicableDeviceCount);
    }

    [Fact]
    public void DeviceLookup_DecodesHandWrittenKeysAndFallsBackForUnknownOnes()
    {
        Assert.Equal(("Apollo", "Soteria Optical Smoke", "Detector"), Decode(0, 5, 258));
        // An unknown key falls back to names built from its numbers, with category Unknown.
        Assert.Equal(("Protocol 9", "Unknown Device (9:1:40)", "Unknown"), Decode(9, 1, 40));

        // A local static helper keeps each lookup check to one tuple comparison.
        static (string, string, string) Decode(int protocol, int series, int device)
        {
            var definition = MxProDeviceTypeLookup.GetDefinition(protocol, series, device);
            return (definition.ProtocolName, definition.DeviceTypeName, definition.Category);
        }
    }
}
