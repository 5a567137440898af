/*
 * Plain exception that signals a restart is required, built with or without a message.
 */
using System;

namespace InTouch.Workflows.Exceptions
{
    public class RestartRequiredException : Exception
    {
        public RestartRequiredException()
        {
        }

        public RestartRequiredException(string message)
            : base(message)
        {
        }
    }
}
