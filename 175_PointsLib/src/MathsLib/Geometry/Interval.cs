/*
 * Serializable holder for an interval's two double bounds, Start and End.
 */
using System;

namespace MathsLib.Geometry
{
    [Serializable]
    public class Interval
    {
        internal double Start;
        internal double End;
    }
}
