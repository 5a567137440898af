/*
 * Starts the point picker. It reads the launcher file named on the command line and opens the
 * picker window modally, or opens an error-only window if the launcher file or its options are
 * missing, then shuts the application down.
 */
using System.Windows;
using GarviTor.Connect.UIHelpers;
using GarviTor.PointPicker.App.Views;
using GarviTor.Tools.AdjustToControl.Common.FileHandling;
using GarviTor.Tools.PointPicker;
using GarviTor.WPF;
using GarviTor.WPF.Styles;

namespace GarviTor.Tools.PointPicker;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : GarviTorApp
{
    #region Constructors / Destructors

    private static readonly PointPickerAppInfo s_AppInfo = new ();
        
        
    public App() : base(s_AppInfo)
    {
        SkinResourceDictionary.SelectedSkin = SkinResourceDictionary.Skin.Blue;
    }

    #endregion
        
    #region Overrides of Application

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        var launcherPath = "";
        // Only the second argument is read as the launcher path; with fewer arguments the path
        // stays empty.
        if (e.Args.Length > 1)
            launcherPath = e.Args[1];

        var launcherInfo = UIHelperLauncherFile<A2CLauncherOptions>.Read(launcherPath, out var errorMessage);

        if (launcherInfo != null)
        {
            if (launcherInfo.Options == null)
                new PointPickerView("Application launcher file missing required Options.").ShowDialog();
            else
            {
                var window = new PointPickerView(launcherInfo.Options.ControlPointsFilePath, launcherInfo.OutputFilePath);
                window.ShowDialog();
            }
        }
        else
        {
            new PointPickerView(errorMessage).ShowDialog();
        }

        // ShowDialog blocks, so this runs only after whichever window was opened has been closed.
        Shutdown();
    }

    #endregion
}
