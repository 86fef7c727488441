/*
 * Severity levels for configuration QA findings, ordered Error, Warning, Advisory.
 */
namespace BelvoTec.Studio.Models;

public enum ConfigurationQaSeverity
{
    Error,
    Warning,
    Advisory
}
