/*
 * Contract for a wizard that holds an ordered page list, tracks the current page and its index,
 * exposes next, previous, cancel, exit and restart commands, and raises an event for stepping back
 * beyond its first page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using InTouch.Bootstrap.WPF;

namespace InTouch.Bootstrap.Components.Wizard
{
    public interface IWizard
    {
        List<IWizardPage> Pages { get; }

        RelayCommand<object> GoNext { get; }
        RelayCommand<object> GoPrevious { get; }
        RelayCommand<object> Cancel { get; }
        RelayCommand<object> Exit { get; }
        RelayCommand<object> Restart { get; }

        IWizardPage CurrentPage { get; }
        int CurrentPageIndex { get; }

        event PropertyChangedEventHandler PropertyChanged;
        void CancelSession();
        event EventHandler GoToPrevious;
    }
}
