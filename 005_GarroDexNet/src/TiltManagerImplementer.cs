/*
 * Publishes tilt readings through the TiltUpdate event. FireOnTiltUpdate packs x, y and an
 * in-range flag into TiltUpdateEventArgs, and raise_TiltUpdate calls the subscribers present at
 * that moment. Subscriber changes happen under the instance lock, and the api constructor stores
 * the_api before SetupEvents runs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    internal partial class TiltManagerImplementer : ITiltManager
    {
        #region Attributes

        private GarroDexApiSingleton the_api;
        private EventHandler<TiltUpdateEventArgs> tilt_update_handler;

        #endregion
        #region Constructor

        internal TiltManagerImplementer(GarroDexApiSingleton api)
        {
            the_api = api;

            SetupEvents();
        }


        /// <summary>
        /// Leaves the_api and tilt_update_handler null without running SetupEvents.
        /// </summary>
        internal TiltManagerImplementer()
        {
        }

        #endregion
        #region Fire Events

        /// <summary>
        /// MarshalAs U1 on in_range matches the one-byte bool in TiltUpdateCallback. The three
        /// values go into the args unchanged.
        /// </summary>
        internal void FireOnTiltUpdate(float x, float y, [MarshalAs(UnmanagedType.U1)] bool in_range)
        {
            TiltUpdateEventArgs update_packet = new TiltUpdateEventArgs(x, y, in_range);

            // Raise the event
            raise_TiltUpdate(this, update_packet);
        }

        #endregion
        #region Events

        // Callback Definition
        private delegate void TiltUpdateCallback(float x, float y, [MarshalAs(UnmanagedType.U1)] bool in_range);



        public virtual event EventHandler<TiltUpdateEventArgs> TiltUpdate
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                // Synchronized locks this instance during the add. Combine with a null list
                // returns value.
                tilt_update_handler = (EventHandler<TiltUpdateEventArgs>)System.Delegate.Combine(tilt_update_handler, value);
                GC.KeepAlive(this);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                // Removing the last subscriber sets the field back to null; removing a handler
                // that was never added changes nothing.
                tilt_update_handler = (EventHandler<TiltUpdateEventArgs>)System.Delegate.Remove(tilt_update_handler, value);
                GC.KeepAlive(this);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        protected virtual void raise_TiltUpdate(object sender, TiltUpdateEventArgs e)
        {
            // The local copy prevents a concurrent unsubscribe from nulling the field between the
            // check and the call.
            EventHandler<TiltUpdateEventArgs> eh = tilt_update_handler;
            if (null != eh)
                eh(sender, e);
        }

        #endregion
    }
}
