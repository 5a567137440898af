/*
 * A wizard page that can itself request moving to the next page.
 */
using System;

namespace InTouch.Bootstrap.Components.Wizard
{
    public interface IWizardAutoNavigationPage : IWizardPage
    {
        event EventHandler GoNextEvent;
    }
}
