/*
 * Wraps a modal YesNoConfirmationDialog. It applies an optional caption, the window style, centred
 * top-most placement and the warning-triangle visibility, then shows the window. Once the window
 * closes, it copies the window's Result and raises Closed.
 */
using DataModel;
using System;
using System.Windows;
using UserInterfaceLibrary.Dialog;
using UtilitiesLib.Extensions;

namespace UserInterfaceLibrary.WindowServices;

public class YesNoDialog : IWindowDialogService
{
    #region Fields
    private IDataProvider m_DataProvider;
    private Style m_WindowStyle;
    private string m_Message;
    private string m_Caption;
    private bool m_Result;
    private bool m_ShowYellowTriangle;
    #endregion

    #region Events
    public event EventHandler Closed;
    #endregion

    #region Properties
    public bool Result 
    { 
        get 
        { 
            return m_Result; 
        } 
    }
    #endregion

    #region Construction
    internal YesNoDialog(string message, Style windowStyle, bool showYellowTriangle, string caption = "")
    {
        m_Caption = caption;
        m_WindowStyle = windowStyle;
        m_Message = message;
        m_ShowYellowTriangle = showYellowTriangle;
    }
    #endregion

    #region Methods
    public void ShowDialog()
    {
        var window = new YesNoConfirmationDialog(m_Message);

        // A null or empty caption keeps whatever title the window already has.
        if(m_Caption.NotNullOrEmpty())
        {
			window.Title = m_Caption;
        }

		window.Style = m_WindowStyle;
		window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
		window.Topmost = true;
		window.ShowInTaskbar = false;
		// Collapsed rather than Hidden, so the triangle takes no layout space when it is switched
		// off.
		window.YellowTriangleImage.Visibility = m_ShowYellowTriangle ? Visibility.Visible : Visibility.Collapsed;

		window.ShowDialog();
        // Read after the modal call returns, so Result holds the user's final choice before any
        // Closed subscriber runs.
        m_Result = window.Result;
        Closed?.Invoke(this, EventArgs.Empty);
    }
    #endregion
}
