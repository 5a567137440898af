/*
 * Rejects null, empty or whitespace-only string arguments through the shared ArgumentGuard checks.
 */
using VELNONOR.Utils;

namespace VELNONOR.AppDiagnostics.SupportData.Infrastructure
{
    public static class ArgumentGuardExtension
    {
        public static void ArgumentNotNullOrEmptyString(this string argumentValue, string argumentName)
        {
            // Runs before Trim, so a null value fails this guard instead of throwing on the Trim
            // call.
            ArgumentGuard.ArgumentNotNull(argumentValue, argumentName);
            ArgumentGuard.ArgumentNotNullOrEmptyString(argumentValue.Trim(), argumentName);
        }
    }
}
