using System.Threading.Tasks;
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
        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The dialog's window closing must not end the application before the result is set.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            DialogHostArguments arguments;
            var changed = DialogHostArguments.TryParse(e.Args, out arguments) && await ShowDialog(arguments);
            Shutdown(changed ? 0 : 1);
        }

        /// <summary>
        /// The arm dialogs are the screens of GarroDex.Presentation.
        /// </summary>
        private static async Task<bool> ShowDialog(DialogHostArguments arguments)
        {
            using var bootstrapper = new ArmDialogsBootstrapper();
            return await bootstrapper.ShowDialogAsync(arguments);
        }
    }
}
