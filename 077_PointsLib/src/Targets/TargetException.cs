/*
 * Assembly-internal exception type that carries only a message string.
 */
using System;

namespace PointsLib.Targets
{
    [Serializable]
    class TargetException : Exception
    {
        internal TargetException(string str) : base(str) { ; }
    }
}
