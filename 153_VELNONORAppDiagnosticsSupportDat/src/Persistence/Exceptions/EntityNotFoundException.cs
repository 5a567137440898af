/*
 * Signals that no stored entry has the requested key. The id constructor builds a message such as
 * "Entity App1 not found", and the protected constructor lets the [Serializable] type be rebuilt
 * from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace VELNONOR.AppDiagnostics.SupportData.Logs.Persistence.Exceptions
{
    [Serializable]
    public class EntityNotFoundException : ApplicationException
    {
        public EntityNotFoundException() : this(null, null)
        {
        }

        public EntityNotFoundException(string id) : this("Entity " + id + " not found", null)
        {
        }

        public EntityNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected EntityNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
