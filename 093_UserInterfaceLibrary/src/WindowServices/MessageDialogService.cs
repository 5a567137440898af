/*
 * Shows a message in a modal MessageDialog that opens centred on screen, stays above other windows
 * and has no taskbar entry, then raises Closed once the user dismisses it.
 */
using DataModel;
using System;
using System.Windows;
using UserInterfaceLibrary.Dialog;

namespace UserInterfaceLibrary.WindowServices;

public class MessageDialogService : IWindowDialogService
{
    #region Fields
    private IDataProvider m_DataProvider;
    private Style m_WindowStyle;
    private string m_Message;
    #endregion

    #region Events
    public event EventHandler Closed;
    #endregion

    #region Construction
    internal MessageDialogService(string message, Style windowStyle)
    {
        m_WindowStyle = windowStyle;
        m_Message = message;
    }
    #endregion
    #region Methods
    public void ShowDialog()
    {
        MessageDialog theView = new MessageDialog(m_Message);
        theView.Style = m_WindowStyle;
        theView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        theView.Topmost = true;
        theView.ShowInTaskbar = false;

        theView.ShowDialog();

        // Raised only after the modal ShowDialog returns, so subscribers run once the window has
        // already closed.
        Closed?.Invoke(this, EventArgs.Empty);
    }
    #endregion
}
