/*
 * Renders a status as a bordered badge with a symbol and a word, taking the surface, border,
 * foreground, symbol and default label from DiffVisuals.For. Both properties share one callback
 * that reapplies all of the visuals, and the constructor applies them once so the defaults are
 * shown.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelvoTec.Studio.Controls.Comparison;

/// <summary>
/// One-state readable text badge (symbol + word, with color reserved).
/// </summary>
public partial class DiffStatusBadge : UserControl
{
    public static readonly DependencyProperty StatusProperty =
        DependencyProperty.Register(nameof(Status), typeof(DiffChangeKind), typeof(DiffStatusBadge),
            new PropertyMetadata(DiffChangeKind.Unchanged, OnVisualPropertyChanged));

    /// <summary>
    /// Optional override for the label; leaving it empty keeps the status's own label.
    /// </summary>
    public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register(nameof(Text), typeof(string), typeof(DiffStatusBadge),
            new PropertyMetadata(string.Empty, OnVisualPropertyChanged));

    public DiffStatusBadge()
    {
        InitializeComponent();
        ApplyVisuals();
    }

    public DiffChangeKind Status
    {
        get => (DiffChangeKind)GetValue(StatusProperty);
        set => SetValue(StatusProperty, value);
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    private static void OnVisualPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
    {
        if (dependencyObject is DiffStatusBadge badge)
        {
            badge.ApplyVisuals();
        }
    }

    private void ApplyVisuals()
    {
        if (BadgeBorder is null)
        {
            return;
        }

        var visual = DiffVisuals.For(Status);
        BadgeBorder.Background = visual.Surface;
        BadgeBorder.BorderBrush = visual.Border;
        SymbolText.Text = visual.Symbol;
        SymbolText.Foreground = visual.Foreground;
        // Whitespace-only Text also falls back; for example, Text " " shows visual.Label. The
        // symbol and the label share one foreground, so they always have the same color.
        LabelText.Text = string.IsNullOrWhiteSpace(Text) ? visual.Label : Text;
        LabelText.Foreground = visual.Foreground;
    }
}
