/*
 * Models one commissioning test: a single input point, the output groups it is expected to
 * operate, and the display strings derived from them. RequiresReview drives the status text, the
 * colour pair and the review message. A test needs review when no expected effect is attached or
 * when a review reason is set. ExpectedEffects is get-only, so effects are added to the existing
 * list after the object is created rather than assigned at initialisation.
 */
namespace BelvoTec.Studio.Models;

public sealed class CommissioningTestCase
{
    /// <summary>
    /// TestNumber stays settable after construction, unlike the init-only properties below it.
    /// </summary>
    public string TestNumber { get; set; } = string.Empty;
    public string SourceType { get; init; } = string.Empty;
    public int NetworkAddress { get; init; }
    public int LoopNumber { get; init; }
    public int LoopAddress { get; init; }
    public int SubAddress { get; init; }
    public string SourceKey { get; init; } = string.Empty;
    public string DeviceType { get; init; } = string.Empty;
    public int ZoneNumber { get; init; }
    public string Location { get; init; } = string.Empty;
    public string TriggerDescription { get; init; } = string.Empty;
    public string ActivationMethod { get; init; } = string.Empty;
    public string ReviewReason { get; init; } = string.Empty;
    public List<CommissioningExpectedEffect> ExpectedEffects { get; } = [];

    public bool HasExpectedEffects => ExpectedEffects.Count > 0;
    /// <summary>
    /// Review is required in either case: an empty effect list, or a non-blank reason even when
    /// effects exist.
    /// </summary>
    public bool RequiresReview => !HasExpectedEffects || !string.IsNullOrWhiteSpace(ReviewReason);
    public string CoverageStatus => RequiresReview ? "Review required" : "Resolved";
    public string CoverageBackground => RequiresReview ? "#FEF3C7" : "#DCFCE7";
    public string CoverageForeground => RequiresReview ? "#92400E" : "#166534";
    /// <summary>
    /// Example: network 1, loop 2, address 15, sub-address 3 gives "N1 L2 P15.3"; a sub-address of
    /// zero or below drops the suffix, giving "N1 L2 P15".
    /// </summary>
    public string PointReference => $"N{NetworkAddress} L{LoopNumber} P{LoopAddress}{(SubAddress > 0 ? $".{SubAddress}" : string.Empty)}";
    /// <summary>
    /// Zone numbers of zero or below count as unzoned here and in SectionName.
    /// </summary>
    public string ZoneText => ZoneNumber > 0 ? ZoneNumber.ToString() : "-";
    public string DisplayLocation => string.IsNullOrWhiteSpace(Location) ? "Location not configured" : Location;
    public string ExpectedResponseSummary => HasExpectedEffects
        ? string.Join("; ", ExpectedEffects.Select(effect => effect.DisplayName))
        : "No expected output group could be resolved from the loaded configuration.";
    /// <summary>
    /// A blank reason means review is required only because no effects resolved, so the generic
    /// message is shown; any explicit reason replaces it.
    /// </summary>
    public string ReviewMessage => string.IsNullOrWhiteSpace(ReviewReason)
        ? "No expected output group could be resolved. Confirm this input against the approved design before issuing the test pack."
        : ReviewReason;
    public string SectionName => ZoneNumber > 0 ? $"Zone {ZoneNumber}" : "Unzoned device tests";
    /// <summary>
    /// The result is lower-cased with the invariant culture so one combined string can be matched;
    /// the raw zone number is included, so an unzoned case contributes "0".
    /// </summary>
    public string SearchText => $"{TestNumber} {CoverageStatus} {SourceType} {PointReference} {ZoneNumber} {DeviceType} {Location} {TriggerDescription} {ActivationMethod} {ExpectedResponseSummary}".ToLowerInvariant();
}

public sealed class CommissioningExpectedEffect
{
    public string GroupName { get; init; } = string.Empty;
    public string QualifierText { get; init; } = string.Empty;
    public int NetworkAddress { get; init; }
    public int GroupNumber { get; init; }
    public int Operation { get; init; }
    public int PointCriteria { get; init; }
    public int OutputStyleNumber { get; init; }
    public string DisplayName => $"Panel {NetworkAddress} - Output group {GroupNumber} - {GroupName}";
    public string ProgrammingDetail
    {
        get
        {
            // A qualifier, when present, goes first, e.g. "Q; Operation 2; Criteria 1; Style 4".
            List<string> details = [$"Operation {Operation}", $"Criteria {PointCriteria}", $"Style {OutputStyleNumber}"];
            if (!string.IsNullOrWhiteSpace(QualifierText)) details.Insert(0, QualifierText);
            return string.Join("; ", details);
        }
    }
    /// <summary>
    /// The key holds only panel and group number, so two effects on the same group with different
    /// operations share one key.
    /// </summary>
    public string UniqueKey => $"{NetworkAddress}:{GroupNumber}";
}
