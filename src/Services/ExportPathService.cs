using System.IO;
using Microsoft.Win32;

namespace BelvoTec.Studio.Services;

public static class ExportPathService
{
    /// <summary>
    /// Asks where to save an export, starting in the settings' export folder when it exists;
    /// null when the user cancels.
    /// </summary>
    public static string? Resolve(string title, string filter, string fileName)
    {
        var dialog = new SaveFileDialog
        {
            Title = title,
            Filter = filter,
            FileName = fileName
        };
        var folder = SettingsService.Current.DefaultExportFolder;
        if (Directory.Exists(folder))
        {
            dialog.InitialDirectory = folder;
        }

        return dialog.ShowDialog() == true ? dialog.FileName : null;
    }
}
