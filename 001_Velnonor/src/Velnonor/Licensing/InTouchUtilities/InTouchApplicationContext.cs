/*
 * Finds the culture to use from the InTouch language client. It falls back to the current thread's
 * culture when no factory is available or the lookup throws.
 */
using Velnonor.Licensing.Logging;
using System;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;

namespace Velnonor.Licensing.InTouchUtilities
{
    public static class InTouchApplicationContext
    {
        public static CultureInfo GetCulture()
        {
            var fac = ConfigHelper.Get;
            if (fac == null)
            {
                return Thread.CurrentThread.CurrentCulture;
            }
            try
            {
                // Takes the first value the Language observable emits and blocks until it arrives;
                // an error from the client or the sequence surfaces through Result and is handled
                // by the catch below.
                return fac.GenerateLanguageClient().Language.Take(1).ToTask().Result;
            }
            catch (Exception ex)
            {
                Log.For(typeof(InTouchApplicationContext)).Error(ex, string.Empty);
                return Thread.CurrentThread.CurrentCulture;
            }
        }
    }
}
