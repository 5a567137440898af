/*
 * Runs an action on the thread that owns a WPF dispatcher object, calling it directly when already
 * there.
 */
using System;
using System.Windows.Threading;


namespace InTouch.Bootstrap.Extensions
{
    public static class Extensions
    {
        public static void Invoke(this DispatcherObject dispatcherObject, Action invokeAction)
        {
            if (dispatcherObject == null)
            {
                throw new ArgumentNullException(nameof(dispatcherObject));
            }

            if (invokeAction == null)
            {
                throw new ArgumentNullException(nameof(invokeAction));
            }

            if (dispatcherObject.Dispatcher.CheckAccess())
            {
                invokeAction();
            }
            else
            {
                // Dispatcher.Invoke is synchronous, so the caller blocks until the action finishes
                // on the owning thread.
                dispatcherObject.Dispatcher.Invoke(invokeAction);
            }
        }
    }
}
