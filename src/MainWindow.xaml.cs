/*
 * Main window whose buttons fill its frame with pages: the SKF comparison on its own, the
 * comparison seeded with a project imported from a chosen SKF file, and the logic designer page
 * held by the session service. Closing the window first asks the logic designer about unsaved
 * changes, and the close is cancelled when that check answers false.
 */
using System.ComponentModel;
using System.Windows;
using BelvoTec.Studio.Models;
using BelvoTec.Studio.Services;
using BelvoTec.Studio.Views;

namespace BelvoTec.Studio;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
    }

    private void SkfCompare_Click(object sender, RoutedEventArgs e) => MainFrame.Navigate(new SkfComparePage());

    private void CompareWithProject_Click(object sender, RoutedEventArgs e)
    {
        var path = SkfComparePage.SelectSkfFile("Select Project Advanced MxPro SKF File", string.Empty);
        if (path is null) return;

        try
        {
            // An import failure is reported in a message box and leaves the frame on its current
            // page.
            var project = new FireProjectFileService().CreateFromSource(path);
            MainFrame.Navigate(new SkfComparePage(project));
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, "The SKF file could not be imported.\n\n" + ex.Message, "Import Failed",
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void LogicDesigner_Click(object sender, RoutedEventArgs e) =>
        MainFrame.Navigate(LogicDesignerSessionService.GetOrCreatePage());

    private void Window_Closing(object? sender, CancelEventArgs e)
    {
        // The logic designer asks about unsaved changes; Cancel keeps the program open.
        if (!LogicDesignerSessionService.ConfirmApplicationClose(this))
        {
            e.Cancel = true;
        }
    }
}
