/*
 * Thrown when Complete finds no matching case and no default.
 */
using System;

namespace PointsLib.Functional
{
    [Serializable]
    public class IncompletePatternMatchException : Exception
     {
        public IncompletePatternMatchException(string str) : base(str) { }
    }
}
