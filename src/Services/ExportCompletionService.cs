using System.Diagnostics;
using System.Windows;

namespace BelvoTec.Studio.Services;

public static class ExportCompletionService
{
    /// <summary>
    /// Opens the saved file with its default program when the settings ask for it; otherwise says
    /// where it was saved.
    /// </summary>
    public static void HandleSuccessfulExport(string label, string path)
    {
        if (SettingsService.Current.OpenExportAfterSaving)
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            return;
        }

        MessageBox.Show($"The {label} was saved to:\n\n{path}", "Export Complete",
            MessageBoxButton.OK, MessageBoxImage.Information);
    }
}
