/*
 * Displays one diff entry as a row: the field name and an optional path, a baseline pane fed from
 * the Old values, a status badge, and a current pane fed from the New values. All seven dependency
 * properties route to ApplyState, which pushes every value into the named child controls and
 * derives the pane statuses and the row background from Status. Releasing the left mouse button,
 * or pressing Enter or Space while the row gets key input, raises the bubbling RowInvoked event
 * with the row as source, so a containing list can react to selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BelvoTec.Studio.Controls.Comparison;

/// <summary>
/// One row of a parsed-config diff list: field name, path, baseline value/detail, one-state badge,
/// current value/detail, and row-selection support.
/// </summary>
public partial class DiffRow : UserControl
{
    public static readonly DependencyProperty FieldNameProperty =
        DependencyProperty.Register(nameof(FieldName), typeof(string), typeof(DiffRow), new PropertyMetadata(string.Empty, OnChanged));

    public static readonly DependencyProperty PathProperty =
        DependencyProperty.Register(nameof(Path), typeof(string), typeof(DiffRow), new PropertyMetadata(string.Empty, OnChanged));

    public static readonly DependencyProperty OldValueProperty =
        DependencyProperty.Register(nameof(OldValue), typeof(string), typeof(DiffRow), new PropertyMetadata(string.Empty, OnChanged));

    public static readonly DependencyProperty NewValueProperty =
        DependencyProperty.Register(nameof(NewValue), typeof(string), typeof(DiffRow), new PropertyMetadata(string.Empty, OnChanged));

    public static readonly DependencyProperty OldDetailProperty =
        DependencyProperty.Register(nameof(OldDetail), typeof(string), typeof(DiffRow), new PropertyMetadata(string.Empty, OnChanged));

    public static readonly DependencyProperty NewDetailProperty =
        DependencyProperty.Register(nameof(NewDetail), typeof(string), typeof(DiffRow), new PropertyMetadata(string.Empty, OnChanged));

    public static readonly DependencyProperty StatusProperty =
        DependencyProperty.Register(nameof(Status), typeof(DiffChangeKind), typeof(DiffRow),
            new PropertyMetadata(DiffChangeKind.Unchanged, OnChanged));

    /// <summary>
    /// Bubbling, so a parent list can attach one handler for all of its rows.
    /// </summary>
    public static readonly RoutedEvent RowInvokedEvent = EventManager.RegisterRoutedEvent(
        nameof(RowInvoked), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DiffRow));

    public DiffRow()
    {
        InitializeComponent();
        MouseLeftButtonUp += OnMouseLeftButtonUp;
        KeyDown += OnKeyDown;
        // Needed because change callbacks do not fire for default values; without this call a row
        // left at its defaults would never have them pushed into the child controls.
        ApplyState();
    }

    public string FieldName
    {
        get => (string)GetValue(FieldNameProperty);
        set => SetValue(FieldNameProperty, value);
    }

    public string Path
    {
        get => (string)GetValue(PathProperty);
        set => SetValue(PathProperty, value);
    }

    public string OldValue
    {
        get => (string)GetValue(OldValueProperty);
        set => SetValue(OldValueProperty, value);
    }

    public string NewValue
    {
        get => (string)GetValue(NewValueProperty);
        set => SetValue(NewValueProperty, value);
    }

    public string OldDetail
    {
        get => (string)GetValue(OldDetailProperty);
        set => SetValue(OldDetailProperty, value);
    }

    public string NewDetail
    {
        get => (string)GetValue(NewDetailProperty);
        set => SetValue(NewDetailProperty, value);
    }

    public DiffChangeKind Status
    {
        get => (DiffChangeKind)GetValue(StatusProperty);
        set => SetValue(StatusProperty, value);
    }

    public event RoutedEventHandler RowInvoked
    {
        add => AddHandler(RowInvokedEvent, value);
        remove => RemoveHandler(RowInvokedEvent, value);
    }

    private static void OnChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
    {
        if (dependencyObject is DiffRow row)
        {
            row.ApplyState();
        }
    }

    private void ApplyState()
    {
        // Only RowBorder is checked before the other named elements are used, since all of them
        // are connected by the same InitializeComponent call.
        if (RowBorder is null)
        {
            return;
        }

        FieldText.Text = FieldName;
        PathText.Text = Path;
        PathText.Visibility = string.IsNullOrWhiteSpace(Path) ? Visibility.Collapsed : Visibility.Visible;
        // Both panes get the field name as their caption, so each side is labelled on its own.
        LeftPane.Caption = FieldName;
        LeftPane.Value = OldValue;
        LeftPane.Detail = OldDetail;
        RightPane.Caption = FieldName;
        RightPane.Value = NewValue;
        RightPane.Detail = NewDetail;
        StatusBadge.Status = Status;

        // The side where the value does not exist is shown as neutral. Status Added gives left
        // Unchanged and right Added, Removed gives left Removed and right Unchanged, and any other
        // status is copied to both panes.
        LeftPane.Status = Status == DiffChangeKind.Added ? DiffChangeKind.Unchanged : Status;
        RightPane.Status = Status == DiffChangeKind.Removed ? DiffChangeKind.Unchanged : Status;
        // Unchanged rows use plain white instead of a status surface. Every other status takes the
        // Surface brush that DiffVisuals.For returns, which is the same brush the badge uses for
        // its background.
        RowBorder.Background = Status == DiffChangeKind.Unchanged
            ? Brushes.White
            : DiffVisuals.For(Status).Surface;
    }

    private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        RaiseEvent(new RoutedEventArgs(RowInvokedEvent, this));
        // Marking the event handled keeps ordinary ancestor mouse-up handlers from also running
        // for this click.
        e.Handled = true;
    }

    private void OnKeyDown(object sender, KeyEventArgs e)
    {
        // Other keys stay unhandled and keep bubbling; KeyDown only reaches the row when it or a
        // child has keyboard focus.
        if (e.Key is Key.Enter or Key.Space)
        {
            RaiseEvent(new RoutedEventArgs(RowInvokedEvent, this));
            e.Handled = true;
        }
    }
}
