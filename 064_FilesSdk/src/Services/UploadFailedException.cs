/*
 * Exception for a failed upload that carries only a message.
 */
using System;

namespace Files.Sdk.Services
{
    internal class UploadFailedException : Exception
    {
        public UploadFailedException(string message) : base(message)
        {
        }
    }
}
