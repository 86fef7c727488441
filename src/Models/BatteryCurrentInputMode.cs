/*
 * Two ways of entering battery current: measured totals or itemised loads.
 */
namespace BelvoTec.Studio.Models;

public enum BatteryCurrentInputMode
{
    MeasuredTotals,
    ItemisedLoads
}
