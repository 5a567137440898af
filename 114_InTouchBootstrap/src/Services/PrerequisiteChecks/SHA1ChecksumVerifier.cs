/*
 * Checks a file against an expected SHA-1 checksum and also returns the checksum it computed.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace InTouch.Bootstrap.Services.PrerequisiteChecks
{
    internal class SHA1ChecksumVerifier : IVerifyChecksums
    {
        public bool IsValidFile(string filePath, string expectedChecksum, out string calculatedChecksum)
        {
            using var md5 = SHA1.Create();
            using var stream = File.OpenRead(filePath);
            // BitConverter gives uppercase hex pairs joined by dashes. Removing the dashes leaves
            // 40 hex characters, which are compared to the expected value ignoring case.
            calculatedChecksum = BitConverter.ToString(md5.ComputeHash(stream))
                .Replace(
                    "-",
                    ""
                );
            return string.Equals(calculatedChecksum, expectedChecksum, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
