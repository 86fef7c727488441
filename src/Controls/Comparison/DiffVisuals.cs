/*
 * Maps each change kind to a record with a symbol, a label and four brushes. Unknown kinds fall
 * back to the Unchanged look, and every lookup builds new brushes from hex colour strings.
 */
using System.Windows.Media;

namespace BelvoTec.Studio.Controls.Comparison;

internal sealed record DiffVisualDefinition(
    string Symbol,
    string Label,
    Brush Accent,
    Brush Surface,
    Brush Foreground,
    Brush Border);

internal static class DiffVisuals
{
    /// <summary>
    /// The discard arm covers Unchanged and also any value outside the named cases.
    /// </summary>
    public static DiffVisualDefinition For(DiffChangeKind kind) => kind switch
    {
        DiffChangeKind.Added => new DiffVisualDefinition("+", "Added", Brush("#15803D"), Brush("#ECFDF3"), Brush("#166534"), Brush("#86EFAC")),
        DiffChangeKind.Removed => new DiffVisualDefinition("−", "Removed", Brush("#B91C1C"), Brush("#FEF2F2"), Brush("#991B1B"), Brush("#FCA5A5")),
        DiffChangeKind.Modified => new DiffVisualDefinition("~", "Modified", Brush("#B45309"), Brush("#FFFBEB"), Brush("#92400E"), Brush("#FCD34D")),
        DiffChangeKind.Moved => new DiffVisualDefinition("↔", "Moved", Brush("#1D4ED8"), Brush("#EFF6FF"), Brush("#1E40AF"), Brush("#93C5FD")),
        DiffChangeKind.Conflict => new DiffVisualDefinition("!", "Conflict", Brush("#7E22CE"), Brush("#FAF5FF"), Brush("#6B21A8"), Brush("#D8B4FE")),
        _ => new DiffVisualDefinition("=", "Unchanged", Brush("#64748B"), Brush("#F8FAFC"), Brush("#475569"), Brush("#CBD5E1"))
    };

    private static Brush Brush(string value)
    {
        // ColorConverter parses "#RRGGBB" text and returns an object, hence the cast to Color.
        return new SolidColorBrush((Color)ColorConverter.ConvertFromString(value));
    }
}
