/*
 * Builds a styled progress window bound to a status view model when the service is constructed,
 * then lets callers change the status text, show the window and close it. Status changes reach the
 * window through its data context. The window is shown modelessly, so ShowDialog returns at once
 * and the caller must call Close.
 */
using System.Windows;

namespace UserInterfaceLibrary.WindowServices
{
    public class PerpetualProgressDialogService : IWindowDialogService
    {
        private int m_Steps;
        private double m_Increment;
        private PerpetualProgressDialog m_ProgressDialog;
        private PerpetualProgressDialogViewModel m_ProgressDialogViewModel;

        public string CurrentStatus => this.m_ProgressDialogViewModel.Status;

        public PerpetualProgressDialogService(string status, Style windowStyle) => this.SetupDialog(status, windowStyle);

        private void SetupDialog(string status, Style style)
        {
            this.m_ProgressDialogViewModel = new PerpetualProgressDialogViewModel(status);
            this.m_ProgressDialog = new PerpetualProgressDialog();
            this.m_ProgressDialog.Style = style;
            this.m_ProgressDialog.DataContext = this.m_ProgressDialogViewModel;
        }

        public void SetStatus(string status) => this.m_ProgressDialogViewModel.Status = status;

        /// <summary>
        /// Show, not ShowDialog, is used, so this call does not block the caller.
        /// </summary>
        public void ShowDialog() => this.m_ProgressDialog.Show();

        public void Close() => this.m_ProgressDialog.Close();
    }
}
