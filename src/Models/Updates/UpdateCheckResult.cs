/*
 * Init-only result of an update check: the status, an optional manifest, the installed version and
 * a message.
 */
namespace BelvoTec.Studio.Models.Updates;

public sealed class UpdateCheckResult
{
    public UpdateCheckStatus Status { get; init; }
    public UpdateManifest? Manifest { get; init; }
    public string InstalledVersion { get; init; } = string.Empty;
    public string Message { get; init; } = string.Empty;
}
