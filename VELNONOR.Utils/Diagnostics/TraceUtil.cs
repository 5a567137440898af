using System.Diagnostics;

namespace VELNONOR.Utils.Diagnostics
{
    /// <summary>
    /// Writes trace lines prefixed with the caller's trace root.
    /// </summary>
    public static class TraceUtil
    {
        public static void TraceIt(string traceRoot, string message)
        {
            Trace.WriteLine($"{traceRoot} : {message}");
        }
    }
}
