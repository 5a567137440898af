/*
 * Forwards trace messages to the shared Utils.Diagnostics.TraceUtil, tagging each one with this
 * component's fixed root name.
 */
using System.Diagnostics.CodeAnalysis;

namespace VELNONOR.AppDiagnostics.SupportData.Infrastructure.Helper
{
    [ExcludeFromCodeCoverage]
    public static class TraceUtil
    {
        private static readonly string _traceRoot = "VELNONOR.AppDiagnostics.SupportData";

        public static void TraceIt(string message)
        {
            Utils.Diagnostics.TraceUtil.TraceIt(_traceRoot, message);
        }
    }
}
