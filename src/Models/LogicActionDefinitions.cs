/*
 * Defines the fixed set of cause-and-effect action kinds, with lookups that map stored codes,
 * typed input and V1 tokens onto it. The order of All matters: Next steps through it in sequence,
 * "X" maps to its first entry, and UsedBy returns definitions in that order. Code and symbol
 * comparisons ignore case.
 */
namespace BelvoTec.Studio.Models;

public sealed record LogicActionDefinition(string Code, string Symbol, string Name, string Description, string BackgroundHex, string ForegroundHex);

/// <summary>
/// Neutral, design-control vocabulary for cause-and-effect actions.
/// </summary>
public static class LogicActionDefinitions
{
    public static readonly IReadOnlyList<LogicActionDefinition> All =
    [
        new("ACTIVATE", "✓", "Activate", "Effect operates when the cause condition is satisfied", "#D7191C", "#FFFFFF"),
        new("FIRE_ALARM", "F", "Fire alarm", "Initiates or represents a fire alarm condition", "#991B1B", "#FFFFFF"),
        new("FAULT_INDICATION", "⚠", "Fault", "Indicates or annunciates a fault condition, such as a panel fault indication", "#FACC15", "#111827"),
        new("GENERAL_ALARM", "G", "General alarm", "Initiates a non-fire general emergency alarm", "#EA580C", "#FFFFFF"),
        new("SECURITY_ALARM", "S", "Security / lockdown", "Initiates a security alarm or lockdown response", "#7C3AED", "#FFFFFF"),
        new("DISABLE", "Ø", "Disable / inhibit", "Disables or inhibits the associated input, output or logic", "#4B5563", "#FFFFFF"),
        new("DELAYED", "D", "Delayed", "Effect operates after a configured delay", "#F59E0B", "#111827"),
        new("PULSE", "P", "Pulse", "Effect operates for a configured pulse duration", "#2563EB", "#FFFFFF"),
        new("RESET", "R", "Reset", "Effect resets or restores the associated output", "#15803D", "#FFFFFF")
    ];

    /// <summary>
    /// Only exact codes match here; symbols and aliases are handled by FindInput.
    /// </summary>
    public static LogicActionDefinition? FindByCode(string? value) => string.IsNullOrWhiteSpace(value)
        ? null
        : All.FirstOrDefault(item => string.Equals(item.Code, value, StringComparison.OrdinalIgnoreCase));

    public static LogicActionDefinition? FindInput(string? value)
    {
        if (string.IsNullOrWhiteSpace(value)) return null;
        var normalized = value.Trim();
        // The trimmed input is checked against codes and symbols first, ignoring case, so "f"
        // finds Fire alarm and "d" finds Delayed.
        var byCode = All.FirstOrDefault(item => string.Equals(item.Code, normalized, StringComparison.OrdinalIgnoreCase) || string.Equals(item.Symbol, normalized, StringComparison.OrdinalIgnoreCase));
        if (byCode is not null) return byCode;
        // Aliases are tried only when no code or symbol matched; "X" gives the first entry,
        // Activate, and anything unrecognised gives null.
        return normalized.ToUpperInvariant() switch
        {
            "X" => All[0],
            "FIRE" => All.First(item => item.Code == "FIRE_ALARM"),
            "FAULT" or "TROUBLE" or "FAULT_IND" or "FAULT_INDICATION" => All.First(item => item.Code == "FAULT_INDICATION"),
            "GENERAL" => All.First(item => item.Code == "GENERAL_ALARM"),
            "SECURITY" or "LOCKDOWN" => All.First(item => item.Code == "SECURITY_ALARM"),
            "INHIBIT" or "INHIBITED" or "DISABLED" => All.First(item => item.Code == "DISABLE"),
            _ => null
        };
    }

    /// <summary>
    /// Converts the older V1 token strings into the neutral action vocabulary.
    /// </summary>
    public static string CanonicaliseV1(string? value) => (value ?? string.Empty).Trim().ToUpperInvariant() switch
    {
        "ACTIVATE" or "X" or "✓" => "ACTIVATE",
        "DELAYED" or "D" => "DELAYED",
        "PULSE" or "P" => "PULSE",
        "RESET" or "R" => "RESET",
        _ => value ?? string.Empty
    };

    /// <summary>
    /// Cycles through All: a blank or unknown code starts at Activate, each call moves one entry
    /// on, and Reset, the last entry, returns null. Example: Activate gives Fire alarm.
    /// </summary>
    public static LogicActionDefinition? Next(string? currentCode)
    {
        var current = FindByCode(currentCode);
        if (current is null) return All.First();
        // current came from All, so the index is always found; the upper bound check is what makes
        // the last entry give null.
        var index = All.ToList().FindIndex(item => item.Code == current.Code);
        return index >= 0 && index < All.Count - 1 ? All[index + 1] : null;
    }

    public static IReadOnlyList<LogicActionDefinition> UsedBy(IEnumerable<LogicAction> actions)
    {
        // Actions with an unknown code are skipped; each definition appears once however often it
        // is used, in the order of All.
        var usedCodes = actions.Select(action => FindByCode(action.Action)?.Code).Where(code => code is not null).Cast<string>().ToHashSet(StringComparer.OrdinalIgnoreCase);
        return All.Where(definition => usedCodes.Contains(definition.Code)).ToList();
    }
}
