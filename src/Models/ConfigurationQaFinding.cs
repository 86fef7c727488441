/*
 * Holds one automated configuration check finding and the result of a QA run, each with
 * severity-driven text and colours. ConfigurationQaResult derives its counts and readiness state
 * from Findings. Errors outrank warnings when choosing the readiness title, description and
 * colours, and advisory findings never change that state.
 */
namespace BelvoTec.Studio.Models;

public sealed class ConfigurationQaFinding
{
    public required string Code { get; init; }
    public required ConfigurationQaSeverity Severity { get; init; }
    public required string Category { get; init; }
    public required string Title { get; init; }
    public required string AffectedItem { get; init; }
    public required string Description { get; init; }
    public required string Recommendation { get; init; }

    public string SeverityText => Severity.ToString();

    /// <summary>
    /// Any severity other than Error or Warning, Advisory included, takes the last colour pair;
    /// SeverityForeground follows the same rule.
    /// </summary>
    public string SeverityBackground => Severity switch
    {
        ConfigurationQaSeverity.Error => "#FEE2E2",
        ConfigurationQaSeverity.Warning => "#FEF3C7",
        _ => "#DBEAFE"
    };

    public string SeverityForeground => Severity switch
    {
        ConfigurationQaSeverity.Error => "#991B1B",
        ConfigurationQaSeverity.Warning => "#92400E",
        _ => "#1E40AF"
    };

    public string SearchText => $"{Code} {SeverityText} {Category} {Title} {AffectedItem} {Description} {Recommendation}".ToLowerInvariant();
}

public sealed class ConfigurationQaResult
{
    public required IReadOnlyList<ConfigurationQaFinding> Findings { get; init; }
    public required int ChecksPerformed { get; init; }
    /// <summary>
    /// The counts are not stored; each access scans Findings again.
    /// </summary>
    public int ErrorCount => Findings.Count(item => item.Severity == ConfigurationQaSeverity.Error);
    public int WarningCount => Findings.Count(item => item.Severity == ConfigurationQaSeverity.Warning);
    public int AdvisoryCount => Findings.Count(item => item.Severity == ConfigurationQaSeverity.Advisory);
    public int FindingCount => Findings.Count;
    /// <summary>
    /// The readiness title, description and colour pair are chosen the same way: any error first,
    /// then any warning, otherwise the clear state.
    /// </summary>
    public string ReadinessTitle => ErrorCount > 0
        ? "Configuration issues need attention"
        : WarningCount > 0
            ? "Review recommended before commissioning"
            : "No commissioning blockers found";
    public string ReadinessDescription => ErrorCount > 0
        ? $"{ErrorCount} error{(ErrorCount == 1 ? string.Empty : "s")} should be resolved before the configuration is treated as commissioning-ready."
        : WarningCount > 0
            ? "No blocking errors were found, but the warnings should be reviewed against the design intent."
            : "The automated configuration checks completed without errors or warnings. Advisory items may still improve the final documentation.";
    public string ReadinessBackground => ErrorCount > 0 ? "#FEE2E2" : WarningCount > 0 ? "#FEF3C7" : "#DCFCE7";
    public string ReadinessForeground => ErrorCount > 0 ? "#991B1B" : WarningCount > 0 ? "#92400E" : "#166534";
}
