/*
 * Exception type for colourisation errors, with the usual three constructors.
 */
using System;

namespace Colourisation.Tools
{
    public class ColouriserException : Exception
    {
        public ColouriserException()
        { }

        public ColouriserException(string message) : base(message)
        { }

        public ColouriserException(string message, Exception inner) : base(message, inner)
        { }
    }
}
