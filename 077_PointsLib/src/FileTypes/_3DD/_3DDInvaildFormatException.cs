/*
 * A FileFormatException with the fixed message "Not Supported", raised when a 3DD field or layout
 * isn't available.
 */
using System;

namespace PointsLib.FileTypes._3DD
{
    [Serializable]
    internal class _3DDInvaildFormatException : System.IO.FileFormatException
    {
        private static string _not_supported_message = "Not Supported";

        // Constructor
        public _3DDInvaildFormatException()
            : base(_not_supported_message)
        { }
    }
}
