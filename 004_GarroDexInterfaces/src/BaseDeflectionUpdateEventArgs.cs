/*
 * Reports a base deflection reading as an X/Y position plus two separate flags, in range and in
 * spec. All four values are copied from the constructor and exposed read-only.
 */
using System;

namespace GarroDex.Interfaces
{
    public class BaseDeflectionUpdateEventArgs : EventArgs
    {
        private double x_pos;
        private double y_pos;
        private bool in_range;
        private bool in_spec;

        /// <summary>
        /// Nothing checks the flags against the coordinates or against each other. A caller may
        /// pass in-spec true with in-range false, and handlers receive that pair exactly as given.
        /// </summary>
        public BaseDeflectionUpdateEventArgs(
            double xPositionArg,
            double yPositionArg,
            bool inRangeArg,
            bool inSpecArg)
        {
            x_pos = xPositionArg;
            y_pos = yPositionArg;
            in_range = inRangeArg;
            in_spec = inSpecArg;
        }

        public double XPosition
        {
            get
            {
                return x_pos;
            }
        }
        public double YPosition
        {
            get
            {
                return y_pos;
            }
        }
        public bool InRange
        {
            get
            {
                return in_range;
            }
        }
        public bool InSpec
        {
            get
            {
                return in_spec;
            }
        }
    }
}
