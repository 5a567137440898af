/*
 * Exception type marked Serializable, with the three common constructors and no members of its
 * own.
 */
using System;

namespace PointsLib
{
    [Serializable]
    public class UniqueIdentifierInvalidException : Exception
    {
        public UniqueIdentifierInvalidException() { }
        public UniqueIdentifierInvalidException(string message) : base(message) { }
        public UniqueIdentifierInvalidException( string message, Exception ex ) : base(message, ex) { }
    }
}
