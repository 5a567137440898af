using System;
using System.Windows;
using Velnonor.Licensing.UI.ViewModels;

namespace Velnonor.Licensing.UI.Helpers
{
    /// <summary>
    /// Opens windows for a client of the licensing service and finds them again by id.
    /// </summary>
    public interface IWindowManager
    {
        Guid StartNewWindow<TWindowType, TDataContext>(Guid clientId, Action<TWindowType> initializer = null, bool showAsDialog = false)
            where TWindowType : Window, new()
            where TDataContext : BaseViewModel;

        Window GetWindow(Guid id);

        void CloseWindow(Guid id);
    }

    public enum DialogMode
    {
        Ok,
        YesNo,
    }
}
