/*
 * Shows one side of a compared value as a WPF user control. Five dependency properties share one
 * change callback, and each change redraws the whole pane through ApplyState. ApplyState takes the
 * border, surface and accent brushes for the current Status from DiffVisuals and copies the texts
 * into the named XAML elements. The constructor also calls ApplyState, so the pane shows its
 * defaults before any property is set.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelvoTec.Studio.Controls.Comparison;

public partial class DiffValuePane : UserControl
{
    public static readonly DependencyProperty CaptionProperty =
        DependencyProperty.Register(nameof(Caption), typeof(string), typeof(DiffValuePane), new PropertyMetadata(string.Empty, OnContentChanged));
    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register(nameof(Value), typeof(string), typeof(DiffValuePane), new PropertyMetadata(string.Empty, OnContentChanged));
    public static readonly DependencyProperty DetailProperty =
        DependencyProperty.Register(nameof(Detail), typeof(string), typeof(DiffValuePane), new PropertyMetadata(string.Empty, OnContentChanged));
    public static readonly DependencyProperty SideLabelProperty =
        DependencyProperty.Register(nameof(SideLabel), typeof(string), typeof(DiffValuePane), new PropertyMetadata(string.Empty, OnContentChanged));
    /// <summary>
    /// Every registration names the same OnContentChanged callback, so a change to any one property
    /// repaints the status colours and all texts together.
    /// </summary>
    public static readonly DependencyProperty StatusProperty =
        DependencyProperty.Register(nameof(Status), typeof(DiffChangeKind), typeof(DiffValuePane), new PropertyMetadata(DiffChangeKind.Unchanged, OnContentChanged));

    public DiffValuePane()
    {
        InitializeComponent();
        // WPF does not raise the change callback for default values, so without this call a
        // freshly built pane would keep whatever the XAML shows.
        ApplyState();
    }

    public string Caption { get => (string)GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
    public string Value { get => (string)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
    public string Detail { get => (string)GetValue(DetailProperty); set => SetValue(DetailProperty, value); }
    public string SideLabel { get => (string)GetValue(SideLabelProperty); set => SetValue(SideLabelProperty, value); }
    public DiffChangeKind Status { get => (DiffChangeKind)GetValue(StatusProperty); set => SetValue(StatusProperty, value); }

    private static void OnContentChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
    {
        if (dependencyObject is DiffValuePane pane)
        {
            pane.ApplyState();
        }
    }

    private void ApplyState()
    {
        // A property can change before InitializeComponent has assigned the named elements;
        // returning here skips that early pass, and the constructor's call fills the pane in
        // afterwards.
        if (OuterBorder is null)
        {
            return;
        }

        var visual = DiffVisuals.For(Status);
        OuterBorder.BorderBrush = visual.Border;
        OuterBorder.Background = visual.Surface;
        AccentBar.Background = visual.Accent;
        CaptionText.Text = Caption;
        // A null, empty or whitespace Value shows a dash, so " " displays as "—" rather than a
        // blank.
        ValueText.Text = string.IsNullOrWhiteSpace(Value) ? "—" : Value;
        DetailText.Text = Detail;
        // Collapsed rather than Hidden, so a blank detail or side label takes no layout space.
        DetailText.Visibility = string.IsNullOrWhiteSpace(Detail) ? Visibility.Collapsed : Visibility.Visible;
        SideText.Text = SideLabel;
        SideText.Visibility = string.IsNullOrWhiteSpace(SideLabel) ? Visibility.Collapsed : Visibility.Visible;
    }
}
