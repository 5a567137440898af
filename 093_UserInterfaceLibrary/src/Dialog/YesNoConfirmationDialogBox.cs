using System.Windows;

namespace UserInterfaceLibrary.Dialog
{
    /// <summary>
    /// Asks a yes/no question in a YesNoConfirmationDialog with the warning triangle shown.
    /// </summary>
    public static class YesNoConfirmationDialogBox
    {
        /// <summary>True when the user answers yes.</summary>
        public static bool Show(string message, string caption)
        {
            var window = new YesNoConfirmationDialog(message)
            {
                Title = caption,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Topmost = true,
                ShowInTaskbar = false,
            };
            window.YellowTriangleImage.Visibility = Visibility.Visible;
            window.ShowDialog();
            return window.Result;
        }
    }
}
