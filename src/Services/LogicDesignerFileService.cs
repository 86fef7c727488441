/*
 * Saves and loads logic designer documents as indented JSON and exports them to an Excel workbook
 * through ClosedXML. Open reads the text twice, once as a JsonDocument for the schema version and
 * once as the model, checks the file type marker, then hands both to the migrator. Save migrates,
 * stamps the current file type, schema version and modification time, and writes to an explicit or
 * stored path. ExportToExcel adds one worksheet per logic sheet, and WriteSheet lays each one out
 * top to bottom as title block, legend, notes and cause-and-effect grid.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using ClosedXML.Excel;
using BelvoTec.Studio.Models;

namespace BelvoTec.Studio.Services;

public sealed class LogicDesignerFileService
{
    /// <summary>
    /// Used both ways: output is indented, and case-insensitive names let schemaVersion or
    /// SCHEMAVERSION bind on load.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        PropertyNameCaseInsensitive = true
    };

    public LogicDesignerDocument CreateNew(string title, string filePath)
    {
        var document = new LogicDesignerDocument
        {
            Title = title,
            FilePath = filePath
        };
        // Saving at once puts the new document on disk already stamped by Save.
        Save(document, filePath);
        return document;
    }

    public LogicDesignerDocument Open(string filePath)
    {
        var json = File.ReadAllText(filePath);
        // Read from the raw JSON before deserializing so the migrator gets the version as written
        // in the file, not whatever the model property holds after binding.
        var schemaVersion = ReadSchemaVersion(json);
        var document = JsonSerializer.Deserialize<LogicDesignerDocument>(json, JsonOptions)
            ?? throw new InvalidDataException("The logic designer document is empty or invalid.");
        if (!string.Equals(document.FileType, LogicDesignerDocument.CurrentFileType, StringComparison.Ordinal))
        {
            throw new InvalidDataException("The selected file is not a BelvoTec Logic Designer document.");
        }
        var migrated = LogicDesignerDocumentMigrator.MigrateToCurrent(document, schemaVersion);
        // The path comes from where the file was read, replacing any path value the deserialized
        // document holds.
        migrated.FilePath = filePath;
        return migrated;
    }

    /// <summary>
    /// Only malformed JSON, which makes JsonDocument.Parse throw, or a non-object root is rejected.
    /// The first case-insensitive name match decides: 3 gives 3, while a string "2", 0, -1, a value
    /// beyond Int32 or a missing property all give 1.
    /// </summary>
    private static int ReadSchemaVersion(string json)
    {
        using var document = JsonDocument.Parse(json);
        if (document.RootElement.ValueKind != JsonValueKind.Object)
        {
            throw new InvalidDataException("The logic designer document is empty or invalid.");
        }
        foreach (var property in document.RootElement.EnumerateObject())
        {
            if (string.Equals(property.Name, nameof(LogicDesignerDocument.SchemaVersion), StringComparison.OrdinalIgnoreCase))
            {
                return property.Value.ValueKind == JsonValueKind.Number && property.Value.TryGetInt32(out var version) && version > 0
                    ? version
                    : 1;
            }
        }
        return 1;
    }

    public void Save(LogicDesignerDocument document, string? filePath = null)
    {
        // An explicit path wins, so Save(doc, newPath) acts as save-as and the stored path then
        // follows it.
        var target = filePath ?? document.FilePath
            ?? throw new InvalidOperationException("No file path has been selected for this document.");
        // Migration runs before the version is overwritten, since afterwards SchemaVersion would
        // already read as current.
        LogicDesignerDocumentMigrator.MigrateToCurrent(document, document.SchemaVersion);
        document.FileType = LogicDesignerDocument.CurrentFileType;
        document.SchemaVersion = LogicDesignerDocument.CurrentSchemaVersion;
        document.ModifiedUtc = DateTime.UtcNow;
        document.FilePath = target;
        // A bare file name has an empty directory part, so it falls back to the current directory.
        var directory = Path.GetDirectoryName(target);
        Directory.CreateDirectory(string.IsNullOrEmpty(directory) ? "." : directory);
        File.WriteAllText(target, JsonSerializer.Serialize(document, JsonOptions));
    }

    public void ExportToExcel(LogicDesignerDocument document, string filePath)
    {
        using var workbook = new XLWorkbook();
        foreach (var logicSheet in document.Sheets)
        {
            // Names are cleaned and deduplicated against worksheets already added.
            var sheet = workbook.Worksheets.Add(MakeUniqueWorksheetName(workbook, logicSheet.Name));
            WriteSheet(sheet, document, logicSheet);
        }
        workbook.SaveAs(filePath);
    }

    private static void WriteSheet(IXLWorksheet sheet, LogicDesignerDocument document, LogicSheet logicSheet)
    {
        var settings = SettingsService.Current;
        sheet.Cell(1, 1).Value = settings.CompanyName;
        sheet.Cell(2, 1).Value = string.IsNullOrWhiteSpace(document.Title)
            ? "Cause and Effect Matrix" : document.Title;
        sheet.Cell(3, 1).Value = "Project";
        sheet.Cell(3, 2).Value = document.SiteName;
        // Each enabled optional line takes the next row, so detailRow ends at 4, 5 or 6.
        var detailRow = 4;
        if (settings.IncludeBelvoTecAttribution && !string.Equals(settings.CompanyName, "BelvoTec Studio", StringComparison.OrdinalIgnoreCase))
        {
            sheet.Cell(detailRow, 1).Value = "Generated using";
            sheet.Cell(detailRow++, 2).Value = "BelvoTec Studio";
        }
        if (settings.IncludeGeneratedTimestamp)
        {
            sheet.Cell(detailRow, 1).Value = "Generated";
            sheet.Cell(detailRow++, 2).Value = DateTime.Now.ToString(settings.DateTimeFormat);
        }

        sheet.Cell(1, 1).Style.Font.Bold = true;
        sheet.Cell(1, 1).Style.Font.FontSize = 16;
        sheet.Cell(2, 1).Style.Font.Bold = true;


        var usedActions = LogicActionDefinitions.UsedBy(logicSheet.Actions);
        // Leaves one blank row after the detail lines: with both optional lines on, detailRow is 6
        // and the legend starts at row 7.
        var legendRow = detailRow + 1;
        if (usedActions.Count > 0)
        {
            sheet.Cell(legendRow, 1).Value = "Key";
            sheet.Cell(legendRow, 1).Style.Font.Bold = true;
            for (var i = 0; i < usedActions.Count; i++)
            {
                // Each used action takes a symbol cell and a name cell side by side, so the third
                // action (i = 2) fills columns 6 and 7.
                var column = 2 + i * 2;
                var definition = usedActions[i];
                StyleActionCell(sheet.Cell(legendRow, column), definition);
                sheet.Cell(legendRow, column + 1).Value = definition.Name;
            }
            legendRow++;
        }
        sheet.Cell(legendRow, 1).Value = "Verification";
        sheet.Cell(legendRow, 1).Style.Font.Bold = true;
        sheet.Cell(legendRow, 2).Value = "Verify installed cause-and-effect operation against this matrix and update the document after later logic changes.";

        if (!string.IsNullOrWhiteSpace(logicSheet.Notes))
        {
            legendRow++;
            sheet.Cell(legendRow, 1).Value = "Sheet notes";
            sheet.Cell(legendRow, 1).Style.Font.Bold = true;
            // Notes span from column 2 to the last effect column, but at least to column 8 so
            // short matrices still get a wide box.
            var mergeEnd = Math.Max(8, logicSheet.Effects.Count + 1);
            var notesRange = sheet.Range(legendRow, 2, legendRow, mergeEnd);
            if (mergeEnd > 2) notesRange.Merge();
            var trimmedNotes = logicSheet.Notes.Trim();
            var notesCell = sheet.Cell(legendRow, 2);
            notesCell.Value = trimmedNotes;
            notesCell.Style.Alignment.WrapText = true;
            notesCell.Style.Alignment.Vertical = XLAlignmentVerticalValues.Top;
            notesRange.Style.Fill.BackgroundColor = XLColor.FromHtml("#EFF6FF");
            // About four characters fit per merged column: mergeEnd 8 gives 28 per line, so note
            // lines of 60 and 10 characters count as 3 + 1 = 4 lines, for 18 + 48 = 66 points,
            // kept between 40 and 200.
            var approximateCharactersPerLine = Math.Max(12, (mergeEnd - 1) * 4.0);
            var estimatedLines = trimmedNotes.Split('\n').Sum(line => Math.Max(1, (int)Math.Ceiling(line.Length / approximateCharactersPerLine)));
            sheet.Row(legendRow).Height = Math.Clamp(18 + estimatedLines * 12, 40, 200);
        }

        var headerRow = legendRow + 2;
        var effectRow = headerRow + 1;
        var firstCauseRow = effectRow + 1;
        sheet.Cell(headerRow, 1).Value = "Output (Effect)";
        sheet.Cell(headerRow, 1).Style.Font.Bold = true;
        sheet.Cell(headerRow, 1).Style.Font.FontColor = XLColor.White;
        sheet.Cell(headerRow, 1).Style.Fill.BackgroundColor = XLColor.FromHtml("#1F4E78");
        sheet.Cell(effectRow, 1).Value = "Input (Cause)";
        sheet.Cell(effectRow, 1).Style.Fill.BackgroundColor = XLColor.FromHtml("#D9EAF7");

        if (logicSheet.Effects.Count > 0)
        {
            // The band above the effect columns carries the sheet name; a single effect column is
            // not merged.
            var zoneRange = sheet.Range(headerRow, 2, headerRow, logicSheet.Effects.Count + 1);
            if (logicSheet.Effects.Count > 1)
            {
                zoneRange.Merge();
            }
            zoneRange.Value = logicSheet.Name;
            zoneRange.Style.Font.Bold = true;
            zoneRange.Style.Font.FontColor = XLColor.White;
            zoneRange.Style.Fill.BackgroundColor = XLColor.FromHtml("#1F4E78");
            zoneRange.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
        }
        for (var i = 0; i < logicSheet.Effects.Count; i++)
        {
            var cell = sheet.Cell(effectRow, i + 2);
            cell.Value = logicSheet.Effects[i].Description;
            cell.Style.Alignment.TextRotation = 90;
            cell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            cell.Style.Alignment.Vertical = XLAlignmentVerticalValues.Bottom;
            cell.Style.Fill.BackgroundColor = XLColor.FromHtml("#D9EAF7");
        }

        for (var causeIndex = 0; causeIndex < logicSheet.Causes.Count; causeIndex++)
        {
            var cause = logicSheet.Causes[causeIndex];
            var row = firstCauseRow + causeIndex;
            sheet.Cell(row, 1).Value = cause.Description;
            for (var effectIndex = 0; effectIndex < logicSheet.Effects.Count; effectIndex++)
            {
                var effect = logicSheet.Effects[effectIndex];
                // When several actions share one cause and effect pair, the last in the list is
                // shown; pairs with no action leave an empty cell.
                var action = logicSheet.Actions.LastOrDefault(item => item.CauseId == cause.Id && item.EffectId == effect.Id);
                if (action is null)
                {
                    continue;
                }
                var cell = sheet.Cell(row, effectIndex + 2);
                // Known codes reuse the legend styling; unknown codes appear as raw bold centred
                // text without colours.
                if (LogicActionDefinitions.FindByCode(action.Action) is { } definition)
                {
                    StyleActionCell(cell, definition);
                }
                else
                {
                    cell.Value = action.Action;
                    cell.Style.Font.Bold = true;
                    cell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                    cell.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                }
            }
        }

        var usedRange = sheet.RangeUsed();
        if (usedRange is not null)
        {
            usedRange.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
            usedRange.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
        }
        sheet.Column(1).Width = 50;
        for (var column = 2; column <= logicSheet.Effects.Count + 1; column++)
        {
            sheet.Column(column).Width = 4.5;
        }
        sheet.Row(effectRow).Height = 180;
        // Freezing through the effect row and the first column keeps headers and cause labels
        // visible while scrolling.
        sheet.SheetView.FreezeRows(effectRow);
        sheet.SheetView.FreezeColumns(1);
        sheet.PageSetup.PageOrientation = XLPageOrientation.Landscape;
        // One page wide, with height left unconstrained, so long cause lists continue onto further
        // pages.
        sheet.PageSetup.FitToPages(1, 0);
    }

    /// <summary>
    /// Shared by the legend and the matrix so a symbol looks the same in both; the hex colours come
    /// straight from the definition.
    /// </summary>
    private static void StyleActionCell(IXLCell cell, LogicActionDefinition definition)
    {
        cell.Value = definition.Symbol;
        cell.Style.Font.Bold = true;
        cell.Style.Font.FontColor = XLColor.FromHtml(definition.ForegroundHex);
        cell.Style.Fill.BackgroundColor = XLColor.FromHtml(definition.BackgroundHex);
        cell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
        cell.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
    }

    private static string MakeUniqueWorksheetName(XLWorkbook workbook, string requestedName)
    {
        // Strips characters Excel rejects in sheet names; null, blank or fully stripped names
        // become Matrix, and the result is cut to Excel's 31-character limit.
        var sanitized = new string((requestedName ?? "Matrix").Where(c => !"[]:*?/\\".Contains(c)).ToArray());
        var baseName = string.IsNullOrWhiteSpace(sanitized) ? "Matrix" : sanitized;
        baseName = baseName[..Math.Min(31, baseName.Length)];
        var candidate = baseName;
        var suffix = 2;
        // Checked ignoring case, as Excel does: a second Zone A becomes Zone A 2; a 31-character
        // name is cut to 29 characters before " 2" is added.
        while (workbook.Worksheets.Any(x => string.Equals(x.Name, candidate, StringComparison.OrdinalIgnoreCase)))
        {
            var suffixText = $" {suffix++}";
            candidate = baseName[..Math.Min(31 - suffixText.Length, baseName.Length)] + suffixText;
        }
        return candidate;
    }
}
