/*
 * A hosting control that takes a view model through a write-only property. It exposes the
 * resulting view, the factory that builds viewers and the graphics surface, and Viewer<T> returns
 * the view typed to a given view model.
 */
using System;
using System.ComponentModel;

namespace UserInterfaceLibrary.Graphics
{
    public interface IViewPortControl : INotifyPropertyChanged, IDisposable
    {
        object ViewModel { set; }
        IViewable View { get; }
        IViewable<T> Viewer<T>() where T : IViewModel;
        IViewerFactory ViewerFactory { get; }
        IGraphics Graphics { get; }
        void RefreshView();
        bool IsEnabled { get; set; }
        IViewPortControl Clone();
    }
}
