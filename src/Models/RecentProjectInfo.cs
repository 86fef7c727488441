/*
 * Describes one recent-project entry: a stored name, path and last-used UTC time. File name and
 * folder are derived from the path, and the time is converted to local time and shown as
 * day/month/year with a 24-hour clock.
 */
using System.IO;

namespace BelvoTec.Studio.Models;

public sealed class RecentProjectInfo
{
    public string ProjectName { get; set; } = "Untitled Project";
    public string FilePath { get; set; } = string.Empty;
    public DateTime LastUsedAtUtc { get; set; }

    public string FileName => Path.GetFileName(FilePath);
    public string FolderPath => Path.GetDirectoryName(FilePath) ?? string.Empty;

    public string LastUsedText => LastUsedAtUtc.ToLocalTime().ToString("dd/MM/yyyy HH:mm");
}
