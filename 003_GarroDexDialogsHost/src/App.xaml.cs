using System.Windows;

namespace GarroDex.DialogsHost
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Shows the dialog named on the command line and exits with 0 when it made changes, else
        /// 1, which is what GarroDex.Dialogs reads as the dialog result.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            DialogHostArguments arguments;
            var changed = DialogHostArguments.TryParse(e.Args, out arguments) && ShowDialog(arguments);
            Shutdown(changed ? 0 : 1);
        }

        /// <summary>
        /// The arm dialogs are the screens of GarroDex.Presentation, which is not part of this
        /// build; no dialog can be shown, so nothing changes.
        /// </summary>
        private static bool ShowDialog(DialogHostArguments arguments)
        {
            return false;
        }
    }
}
