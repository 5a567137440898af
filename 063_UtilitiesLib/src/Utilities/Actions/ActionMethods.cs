/*
 * Retries an action until it completes without throwing, and spins briefly between attempts.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Threading;

namespace Utilities.Actions
{
    public static class ActionMethods
    {
        public static void WaitForAction(Action action, int timeout, params Type[] expectedExceptionTypes)
        {
            // The timeout is given in whole seconds.
            TimeSpan timeoutSpan = TimeSpan.FromSeconds((double)timeout);
            Stopwatch time = Stopwatch.StartNew();
            SpinWait sp = new SpinWait();

            while (true)
            {
                try
                {
                    // A null action counts as success and ends the loop at once.
                    action?.Invoke();
                    break;
                }
                catch (Exception e)
                {
                    // Matching uses the exact runtime type, so a subclass of an expected exception
                    // is rethrown immediately. With no expected types, every exception is
                    // rethrown.
                    if (!expectedExceptionTypes.Contains(e.GetType()))
                    {
                        throw;
                    }
                    
                    // The deadline is checked only after a failed attempt, so a single attempt can
                    // run past it. A bare throw keeps the original stack trace.
                    if (time.Elapsed > timeoutSpan)
                    {
                        throw;
                    }
                }

                sp.SpinOnce();
            }
        }
    }
}
