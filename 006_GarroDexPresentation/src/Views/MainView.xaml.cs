/*
 * Main window that, on a close that is not cancelled, brings the owner of the WindowInteropHelper
 * kept in Tag to the foreground.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Interop;
using GarroDex.Presentation.Services;
using Velnonor.Ux.Controls;

namespace GarroDex.Presentation.Views
{
    public partial class MainView : VelnonorWindow
    {
        public MainView()
        {
            InitializeComponent();
        }

        [ExcludeFromCodeCoverage]
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Base handlers run first, so a cancelled close leaves focus unchanged.
            if(e.Cancel) return;
            // If Tag holds no WindowInteropHelper, closing does nothing extra.
            if (!(Tag is WindowInteropHelper handle)) return;
            UnsafeNativeMethods.SetForegroundWindow(handle.Owner);
        }
    }
}
