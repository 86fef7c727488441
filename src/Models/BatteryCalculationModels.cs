/*
 * Carries the data of a battery capacity calculation: an input record with currents, durations and
 * percentage allowances, a list of individual loads, and an init-only result record; none of these
 * types compute anything themselves.
 */
namespace BelvoTec.Studio.Models;

public sealed class BatteryLoadItem
{
    public string Description { get; set; } = "New load";

    public decimal QuiescentCurrentMa { get; set; }

    public decimal AlarmCurrentMa { get; set; }
}

public sealed class BatteryCalculationInput
{
    /// <summary>
    /// An unset enum property takes the enum's zero value.
    /// </summary>
    public BatteryCurrentInputMode InputMode { get; set; }

    public decimal QuiescentCurrentMa { get; set; }

    public decimal AlarmCurrentMa { get; set; }

    /// <summary>
    /// Standby is held in hours and alarm time in minutes, so the two durations use different
    /// units.
    /// </summary>
    public decimal StandbyHours { get; set; } = 24;

    public decimal AlarmMinutes { get; set; } = 30;

    public decimal AgeingAllowancePercent { get; set; } = 25;

    public decimal DesignMarginPercent { get; set; }

    /// <summary>
    /// Nullable so that it can be left unset; the result's margin and pass fields share this shape.
    /// </summary>
    public decimal? SelectedBatteryCapacityAh { get; set; }

    /// <summary>
    /// Starts as an empty collection rather than null, so it can be enumerated straight away.
    /// </summary>
    public IReadOnlyList<BatteryLoadItem> Loads { get; set; } = [];
}

public sealed class BatteryCalculationResult
{
    public decimal TotalQuiescentCurrentMa { get; init; }

    public decimal TotalAlarmCurrentMa { get; init; }

    public decimal StandbyCapacityAh { get; init; }

    public decimal AlarmCapacityAh { get; init; }

    public decimal BaseRequiredCapacityAh { get; init; }

    public decimal RequiredCapacityAh { get; init; }

    public decimal? SelectedBatteryCapacityAh { get; init; }

    public decimal? CapacityMarginAh { get; init; }

    public decimal? CapacityMarginPercent { get; init; }

    /// <summary>
    /// Three-state: true, false or unset.
    /// </summary>
    public bool? Passes { get; init; }
}
