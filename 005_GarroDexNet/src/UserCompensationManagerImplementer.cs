/*
 * Publishes user-compensation progress as four events: update, completed, results and error
 * message. Three internal FireOn methods wrap their arguments in the matching event args and call
 * the protected raise methods. The raise methods invoke the handlers subscribed at that moment on
 * the calling thread. Each event has its own private handler field, changed only inside accessors
 * that lock the instance. The api constructor stores the_api and then calls SetupEvents; the
 * parameterless constructor leaves everything null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    internal partial class UserCompensationManagerImplementer : IUserCompensationManager
    {
        #region Attributes

        private GarroDexApiSingleton the_api;
        /// <summary>
        /// Each handler field holds one event's invocation list and is null while that event has no
        /// subscribers.
        /// </summary>
        private EventHandler<UserCompensationUpdateEventArgs> update_handler;
        private EventHandler<UserCompensationCompleteEventArgs> completed_handler;
        private EventHandler<UserCompensationResultsEventArgs> results_handler;
        private EventHandler<UserCompensationErrorEventArgs> error_message_handler;

        #endregion
        #region Constructor

        internal UserCompensationManagerImplementer(GarroDexApiSingleton api)
        {
            the_api = api;

            SetupEvents();
        }


        internal UserCompensationManagerImplementer()
        {
        }

        #endregion
        #region Fire Events

        /// <summary>
        /// slider_value, arrow_direction and user_started pass through unchanged. user_started uses
        /// the one-byte MarshalAs form, as in UserCompensationUpdateCallback.
        /// </summary>
        internal void FireOnUserCompensationUpdate(double slider_value, int arrow_direction, [MarshalAs(UnmanagedType.U1)] bool user_started)
        {
            UserCompensationUpdateEventArgs update_packet = new UserCompensationUpdateEventArgs(slider_value, arrow_direction, user_started);

            // Raise the event
            raise_UserCompensationUpdate(this, update_packet);
        }



        /// <summary>
        /// Always built with true; callers cannot pass another value.
        /// </summary>
        internal void FireOnUserCompensationCompleted()
        {
            UserCompensationCompleteEventArgs update_packet = new UserCompensationCompleteEventArgs(true);

            // Raise the event
            raise_UserCompensationCompleted(this, update_packet);
        }


        /// <summary>
        /// Wraps the unmanaged CompensationMessageType as it is. It raises
        /// UserCompensationErrorMessage, whose name differs from this method's.
        /// </summary>
        internal void FireOnUserCompensationError(GarroDexApiUnmanaged.CompensationMessageType current_error)
        {
            UserCompensationErrorEventArgs update_packet = new UserCompensationErrorEventArgs(current_error);

            // Raise the event
            raise_UserCompensationErrorMessage(this, update_packet);
        }

        #endregion
        #region Events

        // Callback Definitions
        private delegate void UserCompensationCompletedCallback();

        /// <summary>
        /// The error callback takes the same CompensationMessageType as
        /// FireOnUserCompensationError.
        /// </summary>
        private delegate void UserCompensationErrorCallback(GarroDexApiUnmanaged.CompensationMessageType current_error);

        /// <summary>
        /// The results callback takes a GarroDexApiUnmanaged.UserCompensationResults packet.
        /// </summary>
        private delegate void UserCompensationResultsCallback(GarroDexApiUnmanaged.UserCompensationResults current_results);

        /// <summary>
        /// Same parameters and bool marshalling as FireOnUserCompensationUpdate.
        /// </summary>
        private delegate void UserCompensationUpdateCallback(double slider_value, int arrow_direction, [MarshalAs(UnmanagedType.U1)] bool user_started);



        /// <summary>
        /// Synchronized add and remove lock on this instance, so concurrent subscribe calls each
        /// see the other's Combine result instead of overwriting it.
        /// </summary>
        public virtual event EventHandler<UserCompensationUpdateEventArgs> UserCompensationUpdate
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                // Combine on a null list returns value alone.
                update_handler = (EventHandler<UserCompensationUpdateEventArgs>)System.Delegate.Combine(update_handler, value);
                // GC.KeepAlive(this) keeps the instance reachable to the end of the accessor.
                GC.KeepAlive(this);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                // Remove takes out the last matching entry. Unsubscribing a handler that was never
                // added leaves the list as it was, and removing the last one sets the field to
                // null.
                update_handler = (EventHandler<UserCompensationUpdateEventArgs>)System.Delegate.Remove(update_handler, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// SpecialName tags this as the event's raise method; being protected virtual, it lets a
        /// subclass override dispatch.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected virtual void raise_UserCompensationUpdate(object sender, UserCompensationUpdateEventArgs e)
        {
            // Copying to a local first means a concurrent unsubscribe cannot turn the field null
            // between the check and the call. An exception from one handler stops the remaining
            // ones and propagates to the FireOn caller.
            EventHandler<UserCompensationUpdateEventArgs> eh = update_handler;
            if (null != eh)
                eh(sender, e);
        }


        /// <summary>
        /// Completion handlers are kept in completed_handler, apart from update handlers.
        /// </summary>
        public virtual event EventHandler<UserCompensationCompleteEventArgs> UserCompensationCompleted
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                completed_handler = (EventHandler<UserCompensationCompleteEventArgs>)System.Delegate.Combine(completed_handler, value);
                GC.KeepAlive(this);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                completed_handler = (EventHandler<UserCompensationCompleteEventArgs>)System.Delegate.Remove(completed_handler, value);
                GC.KeepAlive(this);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        protected virtual void raise_UserCompensationCompleted(object sender, UserCompensationCompleteEventArgs e)
        {
            // Receives the args from FireOnUserCompensationCompleted, whose flag is always true.
            EventHandler<UserCompensationCompleteEventArgs> eh = completed_handler;
            if (null != eh)
                eh(sender, e);
        }


        /// <summary>
        /// Results handlers follow the same locking and Combine/Remove rules.
        /// </summary>
        public virtual event EventHandler<UserCompensationResultsEventArgs> UserCompensationResults
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                results_handler = (EventHandler<UserCompensationResultsEventArgs>)System.Delegate.Combine(results_handler, value);
                GC.KeepAlive(this);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                results_handler = (EventHandler<UserCompensationResultsEventArgs>)System.Delegate.Remove(results_handler, value);
                GC.KeepAlive(this);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        protected virtual void raise_UserCompensationResults(object sender, UserCompensationResultsEventArgs e)
        {
            // Does nothing when no results handler is subscribed.
            EventHandler<UserCompensationResultsEventArgs> eh = results_handler;
            if (null != eh)
                eh(sender, e);
        }


        /// <summary>
        /// Error handlers are stored in error_message_handler, the field
        /// FireOnUserCompensationError reaches through raise_UserCompensationErrorMessage.
        /// </summary>
        public virtual event EventHandler<UserCompensationErrorEventArgs> UserCompensationErrorMessage
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                error_message_handler = (EventHandler<UserCompensationErrorEventArgs>)System.Delegate.Combine(error_message_handler, value);
                GC.KeepAlive(this);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                error_message_handler = (EventHandler<UserCompensationErrorEventArgs>)System.Delegate.Remove(error_message_handler, value);
                GC.KeepAlive(this);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        protected virtual void raise_UserCompensationErrorMessage(object sender, UserCompensationErrorEventArgs e)
        {
            // Uses the same local copy and null check as the other raise methods.
            EventHandler<UserCompensationErrorEventArgs> eh = error_message_handler;
            if (null != eh)
                eh(sender, e);
        }

        #endregion

    }
}
