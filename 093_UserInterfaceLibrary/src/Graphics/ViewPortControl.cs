/*
 * Base WPF control that owns a graphics context and rebuilds its view whenever its data context
 * changes. Setting ViewModel assigns DataContext, which raises the change handler; the handler
 * disposes the old view and asks ViewerFactory for a new one built from the new data and the same
 * Graphics. ViewerFactory has to be set before the view model, or View becomes null.
 */
using System;
using System.ComponentModel;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace UserInterfaceLibrary.Graphics
{
    public abstract class ViewPortControl 
        :UserControl
        ,IViewPortControl
    {
        public IGraphics Graphics { get; private set; }

        public IViewerFactory ViewerFactory { get; set; }

        public object ViewModel { set { DataContext = value; } }

        public IViewable View { get; private set; }

        public abstract void RefreshView();

        public abstract IViewPortControl Clone();

        public event PropertyChangedEventHandler PropertyChanged;

        protected ViewPortControl(IGraphics context)
        {
            Graphics = context ?? throw new ArgumentNullException(nameof(context));

            DataContextChanged += ViewPortControl_DataContextChanged;
        }

        /// <summary>
        /// Returns null when there is no view or the view is not for this view model type.
        /// </summary>
        public IViewable<T> Viewer<T>()
            where T : IViewModel
        {
            return View as IViewable<T>;
        }

        private void ViewPortControl_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs args)
        {
            View?.Dispose();

            // With no factory set, View becomes null after the old view is disposed.
            View = ViewerFactory?.Create(args.NewValue, Graphics);
        }

        protected void notifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string property_name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property_name));
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Returning null means no automation peer is exposed for this control.
            return null;
        }

     

        #region IDISPOSABLE
        private bool disposedValue;
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    View?.Dispose();
                    View = null;
                    Graphics = null;
                    ViewerFactory = null;

                    // Unhooking the handler stops later data context changes from creating views
                    // after disposal.
                    DataContextChanged -= ViewPortControl_DataContextChanged;
                }

                disposedValue = true;
            }
        }
     

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion
        bool IViewPortControl.IsEnabled
        {
            get
            {
                return IsEnabled;
            }
            set
            {
                IsEnabled = value;
            }
        }
    }
}
