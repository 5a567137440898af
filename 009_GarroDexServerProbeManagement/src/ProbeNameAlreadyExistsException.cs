using System;

namespace GarroDex.Server.ProbeManagement
{
    /// <summary>
    /// Thrown when a probe is added under a name the arm's list already holds (case ignored).
    /// </summary>
    public class ProbeNameAlreadyExistsException : Exception
    {
        public ProbeNameAlreadyExistsException(string message) : base(message)
        {
        }
    }
}
