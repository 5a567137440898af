/*
 * Wraps one integer button value for a base deflection point event. It carries no serial number,
 * and the value cannot change after construction.
 */
using System;

namespace GarroDex.Interfaces
{
    public class BaseDeflectionPointTakenEventArgs : EventArgs
    {
        private int button_clicked;

        public BaseDeflectionPointTakenEventArgs(
            int button_clicked)
        {
            this.button_clicked = button_clicked;
        }

        public int ButtonClicked
        {
            get
            {
                return button_clicked;
            }
        }
    }
}
