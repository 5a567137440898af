/*
 * Shows the GDPR opt-in dialog for a set of app names and returns the result that the GDPR client
 * gives back. ShowFor hands the client two callbacks. ShowGDPR wraps the supplied control in a
 * fixed 800 by 600 modal window. GDPRClosed closes that window. Closing the window cancels the
 * token source that ShowGDPR was given, for as long as that handler stays attached.
 */
namespace InTouch.App.Services.Dialogs
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using GDPR.Ux;
    using Controls = System.Windows.Controls;
    using Window = VELNONOR.Presentation.Controls.Window;

    internal class Ucx : IUcx, IDisposable
    {
        private static string UCXUrl =
            "https://knowledge.vendor.example/Software/Customer_Experience_Improvement_Program";

        private readonly IGDPRClient _gdprClient;
        private Window _dialogWindow;

        public async Task<bool> ShowFor(IEnumerable<string> apps)
        {
            // The app names are copied to an array and sent together with UCXUrl; a new
            // CancellationTokenSource is made for each call.
            var payload = new GDPRUcxPayload(apps.ToArray(), UCXUrl);
            return await _gdprClient.Edit(payload, ShowGDPR, GDPRClosed, new CancellationTokenSource());
        }

        private void GDPRClosed(GDPRResult result)
        {
            // Does nothing if no window has been shown yet. Otherwise it closes the last window
            // ShowGDPR created.
            _dialogWindow?.Close();
        }

        public Ucx(IGDPRClient gdprClient)
        {
            _gdprClient = gdprClient;
        }

        public void Dispose() => _gdprClient?.Dispose();

        private void ShowGDPR(Controls.UserControl ucxDialog, CancellationTokenSource tokenSource)
        {
            _dialogWindow = new Window()
            {
                Content = ucxDialog,
                Height = 600,
                Width = 800,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                SizeToContent = SizeToContent.Manual,
                ResizeMode = ResizeMode.NoResize,
                Title = GDPR.Ux.Properties.Resources.OptIn_Header
            };
            _dialogWindow.Closed += CancelOnClosed;
            _dialogWindow.Unloaded += WindowOnUnloaded;
            // ShowDialog blocks this callback until the window is closed.
            _dialogWindow.ShowDialog();

            void CancelOnClosed(object s, EventArgs e) => tokenSource.Cancel();

            void WindowOnUnloaded(object sender, RoutedEventArgs args)
            {
                _dialogWindow.Closed -= CancelOnClosed;
            }
        }
    }
}
