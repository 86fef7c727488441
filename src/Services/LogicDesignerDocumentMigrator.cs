using BelvoTec.Studio.Models;

namespace BelvoTec.Studio.Services;

/// <summary>
/// Brings a logic designer document read at an older schema version up to the current one.
/// </summary>
public static class LogicDesignerDocumentMigrator
{
    public static LogicDesignerDocument MigrateToCurrent(LogicDesignerDocument document, int schemaVersion)
    {
        // Schema 1 stored the older action tokens such as "X" and "D".
        if (schemaVersion < 2)
        {
            foreach (var action in document.Sheets.SelectMany(sheet => sheet.Actions))
            {
                action.Action = LogicActionDefinitions.CanonicaliseV1(action.Action);
            }
        }

        document.SchemaVersion = LogicDesignerDocument.CurrentSchemaVersion;
        return document;
    }
}
