/*
 * Contract for a page-by-page wizard: an ordered page list, the navigation commands a view binds
 * to, and the current page and its index, announced through PropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace InTouch.FullUninstallerApp.Components
{
    public interface IWizard
    {
        List<IWizardPage> Pages { get; }

        RelayCommand<object> GoNext { get; }
        RelayCommand<object> GoPrevious { get; }
        RelayCommand<object> Exit { get; }
        RelayCommand<object> Restart { get; }

        IWizardPage CurrentPage { get; }

        int CurrentPageIndex { get; }

        event PropertyChangedEventHandler PropertyChanged;
    }
}
