using System.IO;
using System.Text.Json;
using BelvoTec.Studio.Models;

namespace BelvoTec.Studio.Services;

/// <summary>
/// The application settings, read once from settings.json in the "BelvoTec Studio" folder under
/// the user's application data folder; defaults when that file does not exist.
/// </summary>
public static class SettingsService
{
    static SettingsService()
    {
        var path = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BelvoTec Studio", "settings.json");
        Current = File.Exists(path)
            ? JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(path)) ?? new AppSettings()
            : new AppSettings();
    }

    public static AppSettings Current { get; }
}
