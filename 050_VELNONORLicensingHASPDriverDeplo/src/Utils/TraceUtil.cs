/*
 * Prefixes each message with TraceRoot and writes it through System.Diagnostics.Trace to the
 * configured listeners; the params overload applies string.Format first.
 */
using System.Diagnostics;

namespace Velnonor.Licensing.HASPDriverDeploy.Utils
{
    public static class TraceUtil
    {
        private const string TraceRoot = "Velnonor.Licensing.HASPDriverDeploy";

        public static void TraceIt(string message)
        {
            Trace.WriteLine($"{TraceRoot} : " + message);
        }

        public static void TraceIt(string message, params object[] args)
        {
            Trace.WriteLine($"{TraceRoot} : " + string.Format(message, args));
        }
    }
}
