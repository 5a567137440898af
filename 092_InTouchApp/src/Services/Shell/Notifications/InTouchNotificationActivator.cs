/*
 * Handles activations of the app's toast notifications as a COM-visible activator. On the UI
 * dispatcher it brings up the main window when the arguments are empty or equal "openWindow"; any
 * other argument does nothing. When no window exists yet, the main view model is resolved from the
 * bootstrapper's static container, bound to its located view through Caliburn and activated, which
 * creates the window. The first window is then activated and set to Normal.
 */
namespace InTouch.App.Services.Shell.Notifications
{
    using System.ComponentModel.Design;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using System.Windows;
    using Caliburn.Micro;
    using VELNONOR.Shell.Notifications;
    using VELNONOR.Shell.Notifications.NotificationActivator;
    using global::InTouch.App.ViewModels;
    using global::InTouch.Conventions;
    using Velnonor.Logging;

    /// <summary>
    /// The fixed Guid identifies this COM class, and ComSourceInterfaces exposes the notification
    /// activation callback interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(INotificationActivationCallback))]
    [Guid("5ec935c8-b739-dc4b-50f9-9fb7e8daa927")]
    [ComVisible(true)]
    public class InTouchNotificationActivator : NotificationActivator
    {
        public override void OnActivated(string arguments, NotificationUserInput userInput, string appUserModelId)
        {
            Application.Current.Dispatcher?.Invoke(
                async () =>
                {
                    if (arguments.Length == 0)
                    {
                        await OpenWindowIfNeeded();
                        return;
                    }

                    if (arguments == "openWindow")
                    {
                        await OpenWindowIfNeeded();
                    }
                });
        }

        private async Task OpenWindowIfNeeded()
        {
            if (Application.Current.Windows.Count == 0)
            {
                var container = Bootstrapper.Container;
                var model = (MainViewModel)container.TryGetInstance(typeof(MainViewModel));

                var view = ViewLocator.LocateForModel(model, null, null);
                ViewModelBinder.Bind(model, view, null);
                await ((IActivate)model).ActivateAsync(default);
            }

            // By this point a window exists, either already open or just created above.
            var app = Application.Current.Windows[0];
            app?.Activate();
            if (app is not null)
            {
                app.WindowState = WindowState.Normal;
            }
        }
    }
}
