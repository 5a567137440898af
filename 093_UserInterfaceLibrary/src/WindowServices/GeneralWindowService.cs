/*
 * Hosts a given UserControl in a new WPF Window that is built on each ShowWindow call and shown
 * modally. ShowWindow blocks until the window closes, then raises Closed and detaches the content
 * and data context. CloseWindow acts only on the window of the latest ShowWindow call. IsCancelled
 * is a flag kept for callers, and nothing here sets it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace UserInterfaceLibrary.WindowServices
{
    public class GeneralWindowService
    {
        public bool m_IsCancelled;
        private Window m_Userwindow;
        private UserControl m_WindowContent;

        public event EventHandler Closed;

        public GeneralWindowService(UserControl content) => this.m_WindowContent = content;

        public ResizeMode ResizeMode { get; set; }

        public bool ShowTitleBar { get; set; }

        public void ShowWindow(object dataContext, string tag, bool sizeToContent = false)
        {
            this.m_Userwindow = new Window();
            this.m_Userwindow.Title = tag;
            this.m_Userwindow.ResizeMode = this.ResizeMode;
            // True fits the window to its content; false opens it maximised.
            if (sizeToContent)
                this.m_Userwindow.SizeToContent = SizeToContent.WidthAndHeight;
            else
                this.m_Userwindow.WindowState = WindowState.Maximized;
            // Without a title bar, WindowStyle.None also removes the border and caption buttons.
            this.m_Userwindow.WindowStyle = this.ShowTitleBar ? WindowStyle.SingleBorderWindow : WindowStyle.None;
            this.m_Userwindow.DataContext = dataContext;
            this.m_Userwindow.Content = this.m_WindowContent;
            this.m_Userwindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.m_Userwindow.DataContext = dataContext;
            // ShowDialog blocks until the window closes, so the lines after it run only once the
            // dialog is gone.
            this.m_Userwindow.ShowDialog();
            this.Closed?.Invoke(this, EventArgs.Empty);
            // A WPF element can have only one logical parent, so the control must be released here
            // before a later ShowWindow can put it in a new window.
            this.m_Userwindow.Content = null;
            this.m_Userwindow.DataContext = null;
        }

        public void CloseWindow()
        {
            // Does nothing before the first ShowWindow, or when the window is not the active
            // window.
            if (this.m_Userwindow == null || !this.m_Userwindow.IsActive)
                return;
            this.m_Userwindow.Close();
        }

        public bool IsCancelled
        {
            get => this.m_IsCancelled;
            set => this.m_IsCancelled = value;
        }
    }
}
