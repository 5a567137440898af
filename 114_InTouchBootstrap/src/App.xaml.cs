/*
 * Starts the bootstrap UI: rejected command-line arguments shut the app down with -2, unhandled
 * exceptions shut it down with -1, and the main window is shown unless quiet mode is on.
 */
using System.Windows;

using InTouch.Bootstrap.Components;
using InTouch.Bootstrap.Services.Arguments;


namespace InTouch.Bootstrap;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        if (!RunArguments.Parse(e.Args))
        {
            Shutdown(-2);
            return;
        }

        AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        
        MainWindow = new MainWindow();
        // In quiet mode the window is still created and assigned, just never shown.
        if (!RunArguments.Quiet)
        {
            MainWindow.Show();
        }
    }

    private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        Shutdown(-1);
    }
}
