/*
 * Classifies serial numbers by their first character. Every check returns false for null, empty or
 * whitespace input. The series checks match their letter without regard to case, while
 * IsSupportedGarroDex rejects a fixed set of uppercase first characters.
 */
using System.Linq;

namespace GarroDex.Server.ProbeManagement
{
    internal static class StringExtensions
    {
        public static bool IsEdge(this string serialNumber)
        {
            // For example, both "e100" and "E100" count.
            return !string.IsNullOrWhiteSpace(serialNumber) && serialNumber.StartsWith("E", System.StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool IsQuantumSeries(this string serialNumber)
        {
            return !string.IsNullOrWhiteSpace(serialNumber) && serialNumber.StartsWith("W", System.StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool IsQuantumMax(this string serialNumber)
        {
            return !string.IsNullOrWhiteSpace(serialNumber) && serialNumber.StartsWith("A", System.StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool IsQuantumX(this string serialNumber)
        {
            return !string.IsNullOrWhiteSpace(serialNumber) && serialNumber.StartsWith("X", System.StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool IsSupportedGarroDex(this string serialNumber)
        {
            char[] invalidCharacters = { 'B', 'D', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'O', 'S', 'T', 'V', 'Y', 'Z' };

            // This lookup is case-sensitive, so "b123" passes while "B123" fails.
            return !string.IsNullOrWhiteSpace(serialNumber) && !invalidCharacters.Contains(serialNumber[0]);
        }
    }
}
