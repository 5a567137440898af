using System;

namespace Files.Sdk.Domain.Exceptions
{
    /// <summary>
    /// The content fetched does not hash to the hash it was asked for.
    /// </summary>
    public class InvalidHashException : Exception
    {
        public string Hash { get; }
        public string ExpectedHash { get; }

        public InvalidHashException(string hash, string expectedHash)
            : base($"Invalid hash '{hash}', expected '{expectedHash}'")
        {
            Hash = hash;
            ExpectedHash = expectedHash;
        }
    }
}
