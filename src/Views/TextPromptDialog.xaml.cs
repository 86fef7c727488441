/*
 * A modal prompt with a message and a prefilled, fully selected text box; it closes with
 * DialogResult true only when the text is not blank, and Value returns the trimmed text.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelvoTec.Studio.Views;

public partial class TextPromptDialog : Window
{
    public TextPromptDialog(string title,
                            string prompt,
                            string initialValue,
                            string acceptText = "Rename")
    {
        InitializeComponent();
        Title = title;
        PromptText.Text = prompt;
        ValueBox.Text = initialValue;
        AcceptButton.Content = acceptText;
        Loaded += (_, _) =>
        {
            ValueBox.Focus();
            ValueBox.SelectAll();
        };
    }

    public string Value => ValueBox.Text.Trim();

    private void ValueBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        // AcceptButton may still be null if TextChanged fires while InitializeComponent is
        // building the window.
        if (AcceptButton is not null)
            AcceptButton.IsEnabled = !string.IsNullOrWhiteSpace(ValueBox.Text);
    }

    private void Accept_Click(object sender, RoutedEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(ValueBox.Text)) return;
        DialogResult = true;
    }
}
