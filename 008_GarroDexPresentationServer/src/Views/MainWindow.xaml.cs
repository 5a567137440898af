using System;
using System.ComponentModel;
using System.Windows;
using GarroDex.Presentation.Server.Interfaces;
using GarroDex.Presentation.Server.ViewModels;

namespace GarroDex.Presentation.Server
{
    /// <summary>
    /// The window a dialog is shown in, on the dialog's own thread. Calls from other threads are
    /// passed to that thread; closing the window ends the thread's message loop.
    /// </summary>
    public partial class MainWindow : Window, IWindow
    {
        private bool _closingFromCode;

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When false the user cannot close the window; only CloseWindow does.
        /// </summary>
        public bool IsCloseButtonEnable { get; set; } = true;

        public void CloseWindow()
        {
            Dispatcher.Invoke(() =>
            {
                _closingFromCode = true;
                Close();
            });
        }

        public bool HideWindow()
        {
            return Dispatcher.Invoke(() =>
            {
                Hide();
                return true;
            });
        }

        public bool ShowWindow()
        {
            return Dispatcher.Invoke(() =>
            {
                Show();
                return true;
            });
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (!IsCloseButtonEnable && !_closingFromCode)
            {
                e.Cancel = true;
            }

            _closingFromCode = false;
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            (DataContext as DialogViewModel)?.OnWindowClosed();
            Dispatcher.InvokeShutdown();
        }
    }
}
