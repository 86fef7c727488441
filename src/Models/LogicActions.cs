/*
 * Holds the catalog of logic actions that can be placed in a cause-and-effect matrix. Each action
 * pairs an enum value with a stored code, a one-character symbol, display text and hex colours,
 * and the colours are turned into WPF brushes on demand. FromCode resolves a stored code.
 * FromInput also accepts symbols and a few typed aliases. Next steps through the catalog in list
 * order: it returns the first action for a null or unknown code, and null after the last action.
 */
using System.Windows.Media;

namespace BelvoTec.Studio.Models;

public sealed record LogicActionPresentation(
    LogicActionType Type,
    string Code,
    string Symbol,
    string Name,
    string Description,
    string BackgroundHex,
    string ForegroundHex)
{
    /// <summary>
    /// A new SolidColorBrush is built on every read and is not cached; a hex string that
    /// ColorConverter cannot parse makes the read throw.
    /// </summary>
    public Brush Background => new SolidColorBrush((Color)ColorConverter.ConvertFromString(BackgroundHex));
    public Brush Foreground => new SolidColorBrush((Color)ColorConverter.ConvertFromString(ForegroundHex));
}

public static class LogicActionCatalog
{
    /// <summary>
    /// List order is significant: Next advances by position, and FromInput maps "X" to index 0,
    /// which is the Activate entry. Lookups take the first match, so codes and symbols need to stay
    /// distinct.
    /// </summary>
    public static readonly IReadOnlyList<LogicActionPresentation> Actions =
    [
        new(LogicActionType.Activate,
            "ACTIVATE",
            "✓",
            "Activate",
            "Effect operates when the cause condition is satisfied",
            "#D7191C",
            "#FFFFFF"),

        new(LogicActionType.FireAlarm,
            "FIRE_ALARM",
            "F",
            "Fire alarm",
            "Initiates or represents a fire alarm condition",
            "#991B1B",
            "#FFFFFF"),

        new(LogicActionType.GeneralAlarm,
            "GENERAL_ALARM",
            "G",
            "General alarm",
            "Initiates a non-fire general emergency alarm",
            "#EA580C",
            "#FFFFFF"),

        new(LogicActionType.SecurityAlarm,
            "SECURITY_ALARM",
            "S",
            "Security / lockdown",
            "Initiates a security alarm or lockdown response",
            "#7C3AED",
            "#FFFFFF"),

        new(LogicActionType.Disable,
            "DISABLE",
            "Ø",
            "Disable / inhibit",
            "Disables or inhibits the associated input, output or logic",
            "#4B5563",
            "#FFFFFF"),

        new(LogicActionType.Delayed,
            "DELAYED",
            "D",
            "Delayed",
            "Effect operates after the configured delay",
            "#F59E0B",
            "#111827"),

        new(LogicActionType.Pulse,
            "PULSE",
            "P",
            "Pulse",
            "Effect operates for a configured pulse duration",
            "#2563EB",
            "#FFFFFF"),

        new(LogicActionType.Reset,
            "RESET",
            "R",
            "Reset",
            "Effect resets or restores the associated output",
            "#15803D",
            "#FFFFFF")
    ];

    /// <summary>
    /// Matches only Code, case-insensitively and without trimming, so "reset" finds the Reset entry
    /// but " RESET" returns null.
    /// </summary>
    public static LogicActionPresentation? FromCode(string? code)
    {
        if (string.IsNullOrWhiteSpace(code))
            return null;

        return Actions.FirstOrDefault(item =>
            string.Equals(item.Code, code, StringComparison.OrdinalIgnoreCase));
    }

    public static LogicActionPresentation? FromInput(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return null;

        var normalized = value.Trim();

        // After trimming, the value is compared case-insensitively with both Code and Symbol, so
        // "p" finds Pulse by its symbol and "fire_alarm" finds Fire alarm by its code.
        var exact = Actions.FirstOrDefault(item =>
            string.Equals(item.Code, normalized, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(item.Symbol, normalized, StringComparison.OrdinalIgnoreCase));

        if (exact is not null)
            return exact;

        // This is the fallback when nothing matches exactly. " lockdown " is trimmed and
        // upper-cased to "LOCKDOWN", giving the Security / lockdown entry, and anything not listed
        // gives null. The First calls rely on each named type being present in Actions.
        return normalized.ToUpperInvariant() switch
        {
            "X" => Actions[0],
            "FIRE" => Actions.First(item => item.Type == LogicActionType.FireAlarm),
            "GENERAL" => Actions.First(item => item.Type == LogicActionType.GeneralAlarm),
            "SECURITY" or "LOCKDOWN" => Actions.First(item => item.Type == LogicActionType.SecurityAlarm),
            "INHIBIT" or "DISABLED" or "INHIBITED" => Actions.First(item => item.Type == LogicActionType.Disable),
            _ => null
        };
    }

    public static LogicActionPresentation? Next(string? currentCode)
    {
        // A null, blank or unrecognised code resolves to null here, which makes Next return the
        // first action (Activate).
        var current = FromCode(currentCode);
        if (current is null)
            return Actions[0];

        // The index is compared with the last index. "DELAYED" at index 5 gives Pulse, while
        // "RESET" at index 7, the last entry, gives null.
        var index = CollectionHelpers.PositionOf(Actions, current);
        return index < Actions.Count - 1
            ? Actions[index + 1]
            : null;
    }
}
