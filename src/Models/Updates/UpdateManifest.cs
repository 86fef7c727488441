/*
 * Describes an available update: the latest and minimum supported versions as strings, download
 * and release-notes URLs, title, summary, publish time and a mandatory flag. SchemaVersion
 * defaults to 1 when the source does not set it.
 */
namespace BelvoTec.Studio.Models.Updates;

public sealed class UpdateManifest
{
    public int SchemaVersion { get; set; } = 1;
    public string LatestVersion { get; set; } = string.Empty;
    public string MinimumSupportedVersion { get; set; } = string.Empty;
    public string DownloadUrl { get; set; } = string.Empty;
    public string ReleaseNotesUrl { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Summary { get; set; } = string.Empty;
    public DateTime PublishedUtc { get; set; }
    public bool Mandatory { get; set; }
}
