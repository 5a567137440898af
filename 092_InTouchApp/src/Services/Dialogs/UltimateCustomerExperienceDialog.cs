/*
 * Shows the customer-experience opt-in dialog for a set of apps. ShowFor hands the GDPR client a
 * payload and two callbacks. The client calls ShowGDPR with its control and a token source to open
 * a modal window, and it calls GDPRClosed with its result to close that window. The window is held
 * in a field so that the second callback can reach it.
 */
using VELNONOR.Presentation.Controls;
using GDPR.Ux;
using GDPR.Ux.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace InTouch.App.Services.Dialogs
{
    internal class UltimateCustomerExperienceDialog : IUltimateCustomerExperienceDialog, IDisposable
    {
        static string UCXUrl = "https://knowledge.example/Software/Customer_Experience_Improvement_Program";

        readonly IGDPRClient _gdprClient;

        /// <summary>
        /// Stays null until ShowGDPR runs; GDPRClosed tolerates that through the null-conditional
        /// call.
        /// </summary>
        VELNONOR.Presentation.Controls.Window? _dialogWindow;

        public async Task<bool> ShowFor(IEnumerable<string> apps)
        {
            // A new CancellationTokenSource is created on each call, and closing the window
            // cancels it.
            return await _gdprClient.Edit(new GDPRUcxPayload(apps.ToArray(), UCXUrl), ShowGDPR, GDPRClosed, new CancellationTokenSource());
        }

        void GDPRClosed(GDPRResult result)
        {
            _dialogWindow?.Close();
        }

        public UltimateCustomerExperienceDialog(IGDPRClient gdprClient)
        {
            _gdprClient = gdprClient;
        }

        public void Dispose()
        {
            _gdprClient?.Dispose();
        }

        void ShowGDPR(System.Windows.Controls.UserControl ucxDialog, CancellationTokenSource tokenSource)
        {
            _dialogWindow = new VELNONOR.Presentation.Controls.Window
            {
                Content = ucxDialog,
                Height = 600,
                Width = 800,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                SizeToContent = SizeToContent.Manual,
                ResizeMode = ResizeMode.NoResize,
                Title = Resources.OptIn_Header
            };

            // Closing the window by any means cancels the client's token. The handler is removed
            // once the window unloads.
            EventHandler cancelOnClosed = (s, e) =>
            {
                tokenSource.Cancel();
            };

            _dialogWindow.Closed += cancelOnClosed;

            _dialogWindow.Unloaded += (object sender, RoutedEventArgs args) => _dialogWindow.Closed -= cancelOnClosed;

            // Blocks until the window closes.
            _dialogWindow.ShowDialog();
        }
    }
}
