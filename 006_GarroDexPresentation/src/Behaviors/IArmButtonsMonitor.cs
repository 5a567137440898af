/*
 * Reports hardware front and back button presses, lets callers switch those events on and off, and
 * notifies ArmAsMouseEnabled changes.
 */
using System;
using System.ComponentModel;

namespace GarroDex.Presentation.Behaviors
{
    public interface IArmButtonsMonitor : INotifyPropertyChanged
    {
        bool ArmAsMouseEnabled
        {
            get;
        }

        event EventHandler FrontButtonPressed;
        event EventHandler BackButtonPressed;

        void EnableEvents();
        void DisableEvents();
    }
}
