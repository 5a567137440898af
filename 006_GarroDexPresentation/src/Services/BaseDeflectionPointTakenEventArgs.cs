/*
 * Event data carrying the ButtonClicked value reported when a base deflection point is taken. The
 * value is set once in the constructor.
 */
using System;
namespace GarroDex.Presentation.Services
{
    public class BaseDeflectionPointTakenEventArgs :
        EventArgs
    {
        public int ButtonClicked { get; }

        public BaseDeflectionPointTakenEventArgs(int buttonClicked)
        {
            this.ButtonClicked = buttonClicked;
        }
    }
}
