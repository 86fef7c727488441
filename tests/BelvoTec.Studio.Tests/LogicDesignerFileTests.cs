/*
 * Round-trips logic designer documents through the file service and checks both what it reads back
 * and the workbook it exports. Each test works in its own temporary folder. Tests that write
 * directly, rather than through the service, create that folder first. The JSON tests write raw
 * files to show that Open migrates schema version 1 actions and rejects a foreign FileType.
 */
using ClosedXML.Excel;
using BelvoTec.Studio.Models;
using BelvoTec.Studio.Services;

namespace BelvoTec.Studio.Tests;

public class LogicDesignerFileTests
{
    /// <summary>
    /// xUnit builds a new class instance for every test, so each test gets a fresh service and a
    /// fresh folder.
    /// </summary>
    private readonly LogicDesignerFileService _service = new();
    /// <summary>
    /// The GUID in "N" format has no hyphens, so parallel tests never share a folder.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "belvotec-tests", Guid.NewGuid().ToString("N"));

    [Fact]
    public void CreateNewThenOpen_GivesBackTheTitleAndAMarkedCell()
    {
        var path = Path.Combine(_folder, "plant.json");
        // CreateNew returns a document that already holds a first sheet, which the test fills in.
        var document = _service.CreateNew("Plant room logic", path);
        var sheet = document.Sheets[0];
        sheet.Causes.Add(new LogicCause { Description = "Smoke in plant room" });
        sheet.Effects.Add(new LogicEffect { Description = "Close damper" });
        // An action ties one cause to one effect by their Ids, which is how the matrix marks a
        // cell.
        sheet.Actions.Add(new LogicAction { CauseId = sheet.Causes[0].Id, EffectId = sheet.Effects[0].Id, Action = "PULSE" });
        _service.Save(document);

        // The test reads the file back from disk, so the assertions check what was saved rather
        // than the object in memory.
        var opened = _service.Open(path);

        Assert.Equal("Plant room logic", opened.Title);
        var action = Assert.Single(opened.Sheets[0].Actions);
        Assert.Equal((sheet.Causes[0].Id, sheet.Effects[0].Id, "PULSE"), (action.CauseId, action.EffectId, action.Action));
    }

    [Fact]
    public void Save_ToABareFileName_WritesInTheCurrentDirectory()
    {
        Directory.CreateDirectory(_folder);
        var previous = Environment.CurrentDirectory;
        // The current directory is process-wide, so the finally block restores it even if
        // CreateNew throws.
        Environment.CurrentDirectory = _folder;
        try
        {
            // No Save follows, so CreateNew itself must write the file, resolved against the
            // current directory.
            _service.CreateNew("Bare", "bare.json");
        }
        finally
        {
            Environment.CurrentDirectory = previous;
        }

        Assert.Equal("Bare", _service.Open(Path.Combine(_folder, "bare.json")).Title);
    }

    [Fact]
    public void ExportToExcel_WritesCompanyKeySymbolsAndNotes()
    {
        // SettingsService.Current is shared static state, so the company name set here stays set
        // for later tests.
        SettingsService.Current.CompanyName = "Acme Fire Ltd";
        var sheet = new LogicSheet { Name = "Level 1", Notes = "Verify with the damper contractor." };
        sheet.Causes.AddRange([new LogicCause { Description = "Zone 1 fire" }, new LogicCause { Description = "Zone 2 fire" }]);
        sheet.Effects.AddRange([new LogicEffect { Description = "Sounders" }, new LogicEffect { Description = "Lift recall" }]);
        sheet.Actions.Add(new LogicAction { CauseId = sheet.Causes[0].Id, EffectId = sheet.Effects[0].Id, Action = "ACTIVATE" });
        sheet.Actions.Add(new LogicAction { CauseId = sheet.Causes[1].Id, EffectId = sheet.Effects[1].Id, Action = "DELAYED" });
        var path = Path.Combine(_folder, "matrix.xlsx");
        Directory.CreateDirectory(_folder);

        _service.ExportToExcel(new LogicDesignerDocument { Sheets = [sheet] }, path);

        using var workbook = new XLWorkbook(path);
        // Only used cells appear in the dictionary, so a missing key means the cell was left
        // empty.
        var cells = workbook.Worksheet("Level 1").CellsUsed().ToDictionary(cell => (cell.Address.RowNumber, cell.Address.ColumnNumber), cell => cell.GetString());
        Assert.Equal("Acme Fire Ltd", cells[(1, 1)]);
        // Rows 4 and 5 hold the attribution and timestamp, so the key is on row 7 and the notes on row 9.
        Assert.Equal(["Key", "✓", "Activate", "D", "Delayed"], Enumerable.Range(1, 5).Select(column => cells[(7, column)]));
        Assert.Equal("Verify with the damper contractor.", cells[(9, 2)]);
        // Causes fill rows 13 and 14 in order, and effects fill columns 2 and 3. ACTIVATE shows as
        // a tick and DELAYED as "D".
        Assert.Equal(("Zone 1 fire", "✓", "Zone 2 fire", "D"), (cells[(13, 1)], cells[(13, 2)], cells[(14, 1)], cells[(14, 3)]));
        // Zone 1 fire has no action on Lift recall, so that crossing is not written at all.
        Assert.False(cells.ContainsKey((13, 3)));
    }

    [Fact]
    public void Open_MigratesSchemaOneActionsToTheCurrentVocabulary()
    {
        var cause = Guid.NewGuid();
        // The $$ raw string keeps single braces as literal JSON, and only {{cause}} is
        // interpolated.
        var path = WriteJson("old.json", $$"""
            {"FileType":"BelvoTecStudio.LogicDesigner","SchemaVersion":1,"Title":"Old",
             "Sheets":[{"Actions":[{"CauseId":"{{cause}}","Action":"X"},{"CauseId":"{{cause}}","Action":"d"}]}]}
            """);

        var document = _service.Open(path);

        // In schema 1, "X" becomes ACTIVATE and lower-case "d" becomes DELAYED.
        Assert.Equal(["ACTIVATE", "DELAYED"], document.Sheets[0].Actions.Select(action => action.Action));
        // Opening a schema 1 file raises the in-memory version to 2.
        Assert.Equal(2, document.SchemaVersion);
    }

    [Fact]
    public void Open_RejectsAnotherFileType()
    {
        // The schema version is current, so the only reason for rejection is the FileType.
        var path = WriteJson("other.json", """{"FileType":"SomethingElse","SchemaVersion":2}""");

        Assert.Throws<InvalidDataException>(() => _service.Open(path));
    }

    /// <summary>
    /// Writes raw JSON without going through the service, creating the folder first.
    /// </summary>
    private string WriteJson(string name, string json)
    {
        Directory.CreateDirectory(_folder);
        var path = Path.Combine(_folder, name);
        File.WriteAllText(path, json);
        return path;
    }
}
