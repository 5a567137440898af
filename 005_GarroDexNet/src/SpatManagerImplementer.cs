/*
 * Forwards SPAT progress, results, completion and error notifications from the unmanaged API into
 * four .NET events. The constructor that takes the API singleton stores it before calling
 * SetupEvents. The Fire methods package a slider value, arrow direction and start flag, a
 * completion flag, or an error code into event arguments. They then pass those arguments to the
 * raise methods, which call the handlers subscribed at that moment.
 */
using System;
using System.Runtime.InteropServices;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    internal partial class SpatManagerImplementer : ISpatManager
    {
        private GarroDexApiSingleton the_api;
        /// <summary>
        /// MarshalAs U1 makes each bool cross the native boundary as a single byte, instead of the
        /// four-byte Win32 BOOL that delegates marshal by default.
        /// </summary>
        private delegate void SpatUpdateCallback(double spat_slider_value, int arrow_direction, [MarshalAs(UnmanagedType.U1)] bool user_started);
        private delegate void SpatCompletedCallback();
        private delegate void SpatResultsCallback(GarroDexApiUnmanaged.SpatResults current_spat_results, [MarshalAs(UnmanagedType.U1)] bool current_spat_results_report_generated);
        private delegate void SpatErrorCallback(GarroDexApiUnmanaged.CompensationMessageType current_compensation_error);

        internal SpatManagerImplementer(GarroDexApiSingleton api)
        {
            the_api = api;

            // Set up all compensation-specific events
            SetupEvents();
        }
        /// <summary>
        /// Leaves the_api null and does not call SetupEvents.
        /// </summary>
        internal SpatManagerImplementer()
        {
        }
        /// <summary>
        /// Values pass through unchanged; for example, slider 0.5, direction -1 and user_started
        /// true reach handlers as those same three values.
        /// </summary>
        internal void FireOnSpatUpdate(double spat_slider_value, int arrow_direction, [MarshalAs(UnmanagedType.U1)] bool user_started)
        {
            raise_SpatUpdate(this, new SpatUpdateEventArgs(spat_slider_value, arrow_direction, user_started));
        }
        internal void FireOnSpatCompleted()
        {
            // Completion is always reported with true.
            raise_SpatCompleted(this, new SpatCompleteEventArgs(true));
        }
        internal void FireOnSpatError(GarroDexApiUnmanaged.CompensationMessageType current_compensation_error)
        {
            raise_SpatErrorMessage(this, new SpatErrorEventArgs(current_compensation_error));
        }

        // ISpatManager's Events
        public virtual event EventHandler<SpatUpdateEventArgs> SpatUpdate;
        protected virtual void raise_SpatUpdate(object sender, SpatUpdateEventArgs e)
        {
            // The local copy stops the event from being emptied between the null check and the
            // invocation.
            EventHandler<SpatUpdateEventArgs> handler = SpatUpdate;
            if (handler != null)
                handler(sender, e);
        }
        public virtual event EventHandler<SpatCompleteEventArgs> SpatCompleted;
        protected virtual void raise_SpatCompleted(object sender, SpatCompleteEventArgs e)
        {
            EventHandler<SpatCompleteEventArgs> handler = SpatCompleted;
            if (handler != null)
                handler(sender, e);
        }
        public virtual event EventHandler<SpatResultsEventArgs> SpatResults;
        protected virtual void raise_SpatResults(object sender, SpatResultsEventArgs e)
        {
            EventHandler<SpatResultsEventArgs> handler = SpatResults;
            if (handler != null)
                handler(sender, e);
        }
        public virtual event EventHandler<SpatErrorEventArgs> SpatErrorMessage;
        protected virtual void raise_SpatErrorMessage(object sender, SpatErrorEventArgs e)
        {
            EventHandler<SpatErrorEventArgs> handler = SpatErrorMessage;
            if (handler != null)
                handler(sender, e);
        }
    }
}
