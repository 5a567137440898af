/*
 * Turns hole-compensation notifications into public .NET events. Each internal FireOn method wraps
 * its arguments in an event-args object and passes it to the matching raise method. The raise
 * method then invokes whatever handlers are subscribed at that moment. Subscriptions are kept in
 * one private delegate field per event, and only the event's add and remove accessors change that
 * field, under the instance lock. The constructor that takes the api stores it before calling
 * SetupEvents, while the parameterless constructor leaves every field null.
 */
using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    internal partial class HoleCompensationManagerImplementer : IHoleCompensationManager
    {
        #region Attributes

        /// <summary>
        /// API instance handed in by the main constructor; it stays null when the parameterless
        /// constructor is used.
        /// </summary>
        private GarroDexApiSingleton the_api;
        /// <summary>
        /// Each handler field below holds the combined invocation list for one event. It is null
        /// while nobody is subscribed and is written only inside the synchronized add and remove
        /// accessors.
        /// </summary>
        private EventHandler<HoleCompensationErrorEventArgs> error_message_handler;
        private EventHandler<HoleCompensationUpdateEventArgs> update_handler;
        private EventHandler<HoleCompensationSixAxisGuidedUpdateEventArgs> six_axis_guided_update_handler;
        private EventHandler<HoleCompensationCompleteEventArgs> completed_handler;
        private EventHandler<HoleCompensationResultsEventArgs> results_handler;
        private EventHandler<HoleCompensation7AxisRotationUpdateEventArgs> seven_axis_rotation_update_handler;
        private EventHandler<HoleCompensationProbeAdapterUpdateEventArgs> probe_adapter_update_handler;

        #endregion
        #region Constructor

        internal HoleCompensationManagerImplementer(GarroDexApiSingleton the_api)
        {
            this.the_api = the_api;

            // Called last, once the_api is already stored, so anything SetupEvents reads from the
            // instance is in place.
            SetupEvents();
        }


        /// <summary>
        /// Leaves the_api and every handler null and does not run SetupEvents. Events can still be
        /// subscribed to and raised on such an instance.
        /// </summary>
        internal HoleCompensationManagerImplementer()
        {
        }

        #endregion
        #region FireEvents

        /// <summary>
        /// Wraps the unmanaged message type in HoleCompensationErrorEventArgs. With no subscribers
        /// the raise call does nothing.
        /// </summary>
        internal void FireOnHoleCompensationErrorMessage(GarroDexApiUnmanaged.CompensationMessageType error)
        {
            // Convert event to public event
            HoleCompensationErrorEventArgs new_args = new HoleCompensationErrorEventArgs(error);

            // Call the event with the specific event arguments
            raise_HoleCompensationErrorMessage(this, new_args);
        }



        /// <summary>
        /// Always constructs the completion args with true; this method has no parameter for any
        /// other value.
        /// </summary>
        internal void FireOnHoleCompensationCompleted()
        {
            // Convert event to public event
            HoleCompensationCompleteEventArgs new_args = new HoleCompensationCompleteEventArgs(true);

            // Call the event with the specific event arguments
            raise_HoleCompensationCompleted(this, new_args);
        }



        /// <summary>
        /// The rotation update carries no data: its args are built with no arguments, so
        /// subscribers learn only that the update happened.
        /// </summary>
        internal void FireOnHoleCompensation7AxisRotationUpdate()
        {
            // Convert event to public event
            HoleCompensation7AxisRotationUpdateEventArgs new_args = new HoleCompensation7AxisRotationUpdateEventArgs();

            // Call the event with the specific event arguments
            raise_HoleCompensation7AxisRotationUpdate(this, new_args);
        }



        /// <summary>
        /// Same pattern as the rotation update: a fresh, empty args object is built for each call.
        /// </summary>
        internal void FireOnHoleCompensationProbeAdapterUpdate()
        {
            // Convert event to public event
            HoleCompensationProbeAdapterUpdateEventArgs new_args = new HoleCompensationProbeAdapterUpdateEventArgs();

            // Call the event with the specific event arguments
            raise_HoleCompensationProbeAdapterUpdate(this, new_args);
        }

        #endregion
        #region Events

        // Callback Definitions

        private delegate void HoleCompensationCompletedCallback();
        /// <summary>
        /// The error callback takes the same CompensationMessageType as
        /// FireOnHoleCompensationErrorMessage, and the completed, rotation and probe-adapter
        /// callbacks take no parameters, like their FireOn methods.
        /// </summary>
        private delegate void HoleCompensationErrorCallback(GarroDexApiUnmanaged.CompensationMessageType error);
        private delegate void HoleCompensationRotationCallback();
        private delegate void HoleCompensationProbeAdapterUpdateCallback();
        /// <summary>
        /// The results, six-axis guided and update callbacks each carry a structured packet type
        /// from GarroDexApiUnmanaged.
        /// </summary>
        private delegate void HoleCompensationResultsCallback(GarroDexApiUnmanaged.ProbeCompensationPacket results);
        private delegate void HoleCompensationSixAxisGuidedUpdateCallback(GarroDexApiUnmanaged.HoleCompensationSixAxisGuidedUpdate update);
        private delegate void HoleCompensationUpdateCallback(GarroDexApiUnmanaged.HoleCompensationUpdate update);



        /// <summary>
        /// Custom accessors are used instead of a field-like event. Synchronized makes each add and
        /// remove lock on this instance, so concurrent subscriptions cannot overwrite one another's
        /// Delegate.Combine or Delegate.Remove result.
        /// </summary>
        public virtual event EventHandler<HoleCompensationErrorEventArgs> HoleCompensationErrorMessage
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                // Delegate.Combine with a null current list returns value itself, so the first
                // subscriber needs no special case.
                error_message_handler = (EventHandler<HoleCompensationErrorEventArgs>)System.Delegate.Combine(error_message_handler, value);
                // GC.KeepAlive(this) keeps the instance reachable until the accessor has finished.
                GC.KeepAlive(this);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                // Delegate.Remove drops the last matching occurrence of value. Removing the only
                // subscriber sets the field back to null, and removing a handler that was never
                // added leaves the list unchanged.
                error_message_handler = (EventHandler<HoleCompensationErrorEventArgs>)System.Delegate.Remove(error_message_handler, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// SpecialName marks this as the event's raise method; being protected virtual, it lets a
        /// subclass change how the event is dispatched.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected virtual void raise_HoleCompensationErrorMessage(object sender, HoleCompensationErrorEventArgs e)
        {
            // Reads the field once into a local so the null check and the call use the same list,
            // even if another thread unsubscribes in between. Handlers run synchronously on the
            // caller's thread, and an exception from one skips the rest and propagates to the
            // caller.
            EventHandler<HoleCompensationErrorEventArgs> eh = error_message_handler;
            if (null != eh)
                eh(sender, e);
        }


        /// <summary>
        /// Same locking, combine and remove rules as HoleCompensationErrorMessage, with a separate
        /// handler field.
        /// </summary>
        public virtual event EventHandler<HoleCompensationUpdateEventArgs> HoleCompensationUpdate
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                update_handler = (EventHandler<HoleCompensationUpdateEventArgs>)System.Delegate.Combine(update_handler, value);
                GC.KeepAlive(this);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                update_handler = (EventHandler<HoleCompensationUpdateEventArgs>)System.Delegate.Remove(update_handler, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Invokes subscribers with whatever args the caller supplies, using the same local-copy
        /// null check as the error event.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected virtual void raise_HoleCompensationUpdate(object sender, HoleCompensationUpdateEventArgs e)
        {
            EventHandler<HoleCompensationUpdateEventArgs> eh = update_handler;
            if (null != eh)
                eh(sender, e);
        }


        /// <summary>
        /// Six-axis guided updates use their own handler field and the same synchronized add and
        /// remove.
        /// </summary>
        public virtual event EventHandler<HoleCompensationSixAxisGuidedUpdateEventArgs> HoleCompensationSixAxisGuidedUpdate
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                six_axis_guided_update_handler = (EventHandler<HoleCompensationSixAxisGuidedUpdateEventArgs>)System.Delegate.Combine(six_axis_guided_update_handler, value);
                GC.KeepAlive(this);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                six_axis_guided_update_handler = (EventHandler<HoleCompensationSixAxisGuidedUpdateEventArgs>)System.Delegate.Remove(six_axis_guided_update_handler, value);
                GC.KeepAlive(this);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        protected virtual void raise_HoleCompensationSixAxisGuidedUpdate(object sender, HoleCompensationSixAxisGuidedUpdateEventArgs e)
        {
            // A local copy keeps the null check and the invocation on one list.
            EventHandler<HoleCompensationSixAxisGuidedUpdateEventArgs> eh = six_axis_guided_update_handler;
            if (null != eh)
                eh(sender, e);
        }


        /// <summary>
        /// Completion subscribers are kept apart from update subscribers, so each can be detached
        /// independently.
        /// </summary>
        public virtual event EventHandler<HoleCompensationCompleteEventArgs> HoleCompensationCompleted
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                completed_handler = (EventHandler<HoleCompensationCompleteEventArgs>)System.Delegate.Combine(completed_handler, value);
                GC.KeepAlive(this);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                completed_handler = (EventHandler<HoleCompensationCompleteEventArgs>)System.Delegate.Remove(completed_handler, value);
                GC.KeepAlive(this);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        protected virtual void raise_HoleCompensationCompleted(object sender, HoleCompensationCompleteEventArgs e)
        {
            // Subscribers see the args built by FireOnHoleCompensationCompleted, whose flag is
            // always true.
            EventHandler<HoleCompensationCompleteEventArgs> eh = completed_handler;
            if (null != eh)
                eh(sender, e);
        }


        /// <summary>
        /// Results subscribers are stored in results_handler under the instance lock.
        /// </summary>
        public virtual event EventHandler<HoleCompensationResultsEventArgs> HoleCompensationResults
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                results_handler = (EventHandler<HoleCompensationResultsEventArgs>)System.Delegate.Combine(results_handler, value);
                GC.KeepAlive(this);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                results_handler = (EventHandler<HoleCompensationResultsEventArgs>)System.Delegate.Remove(results_handler, value);
                GC.KeepAlive(this);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        protected virtual void raise_HoleCompensationResults(object sender, HoleCompensationResultsEventArgs e)
        {
            // Does nothing when results_handler is null.
            EventHandler<HoleCompensationResultsEventArgs> eh = results_handler;
            if (null != eh)
                eh(sender, e);
        }


        /// <summary>
        /// Rotation updates use seven_axis_rotation_update_handler and the same Combine and Remove
        /// rules.
        /// </summary>
        public virtual event EventHandler<HoleCompensation7AxisRotationUpdateEventArgs> HoleCompensation7AxisRotationUpdate
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                seven_axis_rotation_update_handler = (EventHandler<HoleCompensation7AxisRotationUpdateEventArgs>)System.Delegate.Combine(seven_axis_rotation_update_handler, value);
                GC.KeepAlive(this);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                seven_axis_rotation_update_handler = (EventHandler<HoleCompensation7AxisRotationUpdateEventArgs>)System.Delegate.Remove(seven_axis_rotation_update_handler, value);
                GC.KeepAlive(this);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        protected virtual void raise_HoleCompensation7AxisRotationUpdate(object sender, HoleCompensation7AxisRotationUpdateEventArgs e)
        {
            // Receives the empty args from FireOnHoleCompensation7AxisRotationUpdate.
            EventHandler<HoleCompensation7AxisRotationUpdateEventArgs> eh = seven_axis_rotation_update_handler;
            if (null != eh)
                eh(sender, e);
        }


        /// <summary>
        /// Probe-adapter updates use their own field, so removing one of these handlers does not
        /// touch the other events.
        /// </summary>
        public virtual event EventHandler<HoleCompensationProbeAdapterUpdateEventArgs> HoleCompensationProbeAdapterUpdate
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                probe_adapter_update_handler = (EventHandler<HoleCompensationProbeAdapterUpdateEventArgs>)System.Delegate.Combine(probe_adapter_update_handler, value);
                GC.KeepAlive(this);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                probe_adapter_update_handler = (EventHandler<HoleCompensationProbeAdapterUpdateEventArgs>)System.Delegate.Remove(probe_adapter_update_handler, value);
                GC.KeepAlive(this);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        protected virtual void raise_HoleCompensationProbeAdapterUpdate(object sender, HoleCompensationProbeAdapterUpdateEventArgs e)
        {
            // Receives the empty args from FireOnHoleCompensationProbeAdapterUpdate.
            EventHandler<HoleCompensationProbeAdapterUpdateEventArgs> eh = probe_adapter_update_handler;
            if (null != eh)
                eh(sender, e);
        }

        #endregion

    }
}
