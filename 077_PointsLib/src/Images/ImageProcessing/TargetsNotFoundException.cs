/*
 * Serializable exception with the standard empty, message, and message-with-inner-exception
 * constructors.
 */
using System;

namespace PointsLib.Images.ImageProcessing
{
    [Serializable]
    public class TargetsNotFoundException : Exception
    {
        public TargetsNotFoundException() { }
        public TargetsNotFoundException(string message) : base(message) { }
        public TargetsNotFoundException(string message, Exception ex) : base(message, ex) { }
    }
}
