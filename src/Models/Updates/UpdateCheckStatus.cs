/*
 * Outcomes of an update check; Disabled is first, so it is the default value.
 */
namespace BelvoTec.Studio.Models.Updates;

public enum UpdateCheckStatus
{
    Disabled,
    UpToDate,
    UpdateAvailable,
    MandatoryUpdate,
    NetworkUnavailable,
    InvalidManifest
}
