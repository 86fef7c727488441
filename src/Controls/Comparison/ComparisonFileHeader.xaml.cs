/*
 * Shows a comparison file's role, name, path and metadata, and turns a click on its browse button
 * into a bubbling BrowseRequested routed event. Every dependency property shares the OnChanged
 * callback, which rebuilds all the displayed text and visibility through ApplyState rather than
 * updating only the changed part. The constructor runs ApplyState once after InitializeComponent
 * because WPF raises no change callback for default values, so without that call the defaults
 * would never reach the named elements.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelvoTec.Studio.Controls.Comparison;

/// <summary>
/// Header row for a comparison file panel (role label, file name, metadata line, and browse action).
/// </summary>
public partial class ComparisonFileHeader : UserControl
{
    /// <summary>
    /// Defaults to "Baseline", which ApplyState shows upper-cased as "BASELINE".
    /// </summary>
    public static readonly DependencyProperty RoleProperty =
        DependencyProperty.Register(nameof(Role), typeof(string), typeof(ComparisonFileHeader),
            new PropertyMetadata("Baseline", OnChanged));

    /// <summary>
    /// The default matches the text ApplyState substitutes for a blank name, so an unset name and
    /// an empty name look the same.
    /// </summary>
    public static readonly DependencyProperty FileNameProperty =
        DependencyProperty.Register(nameof(FileName), typeof(string), typeof(ComparisonFileHeader),
            new PropertyMetadata("No file selected", OnChanged));

    public static readonly DependencyProperty FilePathProperty =
        DependencyProperty.Register(nameof(FilePath), typeof(string), typeof(ComparisonFileHeader),
            new PropertyMetadata(string.Empty, OnChanged));

    public static readonly DependencyProperty MetadataProperty =
        DependencyProperty.Register(nameof(Metadata), typeof(string), typeof(ComparisonFileHeader),
            new PropertyMetadata(string.Empty, OnChanged));

    public static readonly DependencyProperty BrowseTextProperty =
        DependencyProperty.Register(nameof(BrowseText), typeof(string), typeof(ComparisonFileHeader),
            new PropertyMetadata("Browse…", OnChanged));

    /// <summary>
    /// Bubbles, so an ancestor can handle browse requests from several headers in one place and
    /// tell them apart by the event source, which is the header itself.
    /// </summary>
    public static readonly RoutedEvent BrowseRequestedEvent =
        EventManager.RegisterRoutedEvent(nameof(BrowseRequested), RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(ComparisonFileHeader));

    public ComparisonFileHeader()
    {
        InitializeComponent();
        ApplyState();
    }

    public string Role
    {
        get => (string)GetValue(RoleProperty);
        set => SetValue(RoleProperty, value);
    }

    public string FileName
    {
        get => (string)GetValue(FileNameProperty);
        set => SetValue(FileNameProperty, value);
    }

    public string FilePath
    {
        get => (string)GetValue(FilePathProperty);
        set => SetValue(FilePathProperty, value);
    }

    public string Metadata
    {
        get => (string)GetValue(MetadataProperty);
        set => SetValue(MetadataProperty, value);
    }

    public string BrowseText
    {
        get => (string)GetValue(BrowseTextProperty);
        set => SetValue(BrowseTextProperty, value);
    }

    public event RoutedEventHandler BrowseRequested
    {
        add => AddHandler(BrowseRequestedEvent, value);
        remove => RemoveHandler(BrowseRequestedEvent, value);
    }

    private static void OnChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
    {
        if (dependencyObject is ComparisonFileHeader header)
        {
            header.ApplyState();
        }
    }

    private void ApplyState()
    {
        // Callbacks can arrive while the XAML-named elements are still null; skipping then loses
        // nothing because the constructor applies the state once they exist.
        if (RoleText is null)
        {
            return;
        }

        // Null values are read as empty so the whitespace checks and ToUpperInvariant below cannot
        // throw.
        var role = Role ?? string.Empty;
        var fileName = FileName ?? string.Empty;
        var filePath = FilePath ?? string.Empty;
        var metadata = Metadata ?? string.Empty;

        RoleText.Text = role.ToUpperInvariant();
        FileNameText.Text = string.IsNullOrWhiteSpace(fileName) ? "No file selected" : fileName;
        PathText.Text = filePath;
        // A blank path or metadata value collapses its line so it takes no layout space; for
        // example, FilePath "  " hides PathText entirely.
        PathText.Visibility = string.IsNullOrWhiteSpace(filePath) ? Visibility.Collapsed : Visibility.Visible;
        MetadataText.Text = metadata;
        MetadataText.Visibility = string.IsNullOrWhiteSpace(metadata) ? Visibility.Collapsed : Visibility.Visible;
        BrowseButton.Content = BrowseText ?? string.Empty;
    }

    private void BrowseButton_Click(object sender, RoutedEventArgs e)
    {
        RaiseEvent(new RoutedEventArgs(BrowseRequestedEvent, this));
    }
}
