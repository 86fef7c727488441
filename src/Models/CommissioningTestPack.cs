namespace BelvoTec.Studio.Models;

/// <summary>
/// Evaluation-only commissioning test pack scaffolding. The model separates
/// project-derived expected behaviour from the later Site Testing runtime
/// workflow. No live evidence capture or reporting lives here.
/// </summary>
public sealed class CommissioningTestPack
{
    public List<CommissioningTestCase> Tests { get; init; } = new();

    public int TestCount => Tests.Count;

    /// <summary>
    /// Zone numbers of zero or below are left out, so tests without a real zone do not add to the
    /// zone count.
    /// </summary>
    public int ZoneCount => Tests.Where(test => test.ZoneNumber > 0).Select(test => test.ZoneNumber).Distinct().Count();

    public int ResolvedCount => Tests.Count(test => !test.RequiresReview);

    public int ReviewRequiredCount => Tests.Count(test => test.RequiresReview);

    public int ExpectedEffectCount => Tests.Sum(test => test.ExpectedEffects.Count);

    /// <summary>
    /// Effects are counted once per network and group pair; for example effects on 1:5, 1:5 and 2:5
    /// give 2.
    /// </summary>
    public int ExpectedOutputGroupCount =>
        Tests
            .SelectMany(test => test.ExpectedEffects)
            .Select(effect => $"{effect.NetworkAddress}:{effect.GroupNumber}")
            .Distinct()
            .Count();
}
