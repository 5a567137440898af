/*
 * Delivers sphere compensation updates, completion, errors and probe adapter notices from the
 * unmanaged API as four .NET events. The constructor that takes the API singleton stores it and
 * then runs SetupEvents. The internal Fire methods either wrap an error code or build an empty
 * adapter-update argument. Each passes its argument to the matching raise method, which calls
 * whatever handlers are subscribed at that moment.
 */
using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    internal partial class SphereCompensationManagerImplementer : ISphereCompensationManager
    {
        private GarroDexApiSingleton the_api;
        private delegate void SphereCompensationUpdateCallback(GarroDexApiUnmanaged.SphereCompensationUpdate update);
        /// <summary>
        /// The completion callback carries the compensation packet and the sphere radius, so
        /// completion and results arrive together in one call.
        /// </summary>
        private delegate void SphereCompensationCompletedCallback(GarroDexApiUnmanaged.ProbeCompensationPacket results, double sphere_radius);
        private delegate void SphereCompensationErrorCallback(GarroDexApiUnmanaged.CompensationMessageType error);
        /// <summary>
        /// Takes no arguments, matching the data-free event arguments built in
        /// FireOnSphereCompensationProbeAdapterUpdate.
        /// </summary>
        private delegate void SphereCompensationProbeAdapterUpdateCallback();

        internal SphereCompensationManagerImplementer(GarroDexApiSingleton api)
        {
            the_api = api;

            // Set up all compensation-specific events
            SetupEvents();
        }
        /// <summary>
        /// Leaves the_api null and skips SetupEvents.
        /// </summary>
        internal SphereCompensationManagerImplementer()
        {
        }
        internal void FireOnSphereCompensationErrorMessage(GarroDexApiUnmanaged.CompensationMessageType error)
        {
            raise_SphereCompensationErrorMessage(this, new SphereCompensationErrorEventArgs(error));
        }
        internal void FireOnSphereCompensationProbeAdapterUpdate()
        {
            // A fresh argument object is built on every call, even though it carries no data.
            raise_SphereCompensationProbeAdapterUpdate(this, new SphereCompensationProbeAdapterUpdateEventArgs());
        }

        // ISphereCompensationManager's Events
        public virtual event EventHandler<SphereCompensationErrorEventArgs> SphereCompensationErrorMessage;
        protected virtual void raise_SphereCompensationErrorMessage(object sender, SphereCompensationErrorEventArgs e)
        {
            // The handler is read once into a local, so a concurrent unsubscribe cannot turn it
            // null between the check and the call.
            EventHandler<SphereCompensationErrorEventArgs> handler = SphereCompensationErrorMessage;
            if (handler != null)
                handler(sender, e);
        }
        public virtual event EventHandler<SphereCompensationDataUpdateEventArgs> SphereCompensationDataUpdate;
        protected virtual void raise_SphereCompensationDataUpdate(object sender, SphereCompensationDataUpdateEventArgs e)
        {
            EventHandler<SphereCompensationDataUpdateEventArgs> handler = SphereCompensationDataUpdate;
            if (handler != null)
                handler(sender, e);
        }
        public virtual event EventHandler<SphereCompensationCompleteEventArgs> SphereCompensationCompleted;
        protected virtual void raise_SphereCompensationCompleted(object sender, SphereCompensationCompleteEventArgs e)
        {
            EventHandler<SphereCompensationCompleteEventArgs> handler = SphereCompensationCompleted;
            if (handler != null)
                handler(sender, e);
        }
        public virtual event EventHandler<SphereCompensationProbeAdapterUpdateEventArgs> SphereCompensationProbeAdapterUpdate;
        protected virtual void raise_SphereCompensationProbeAdapterUpdate(object sender, SphereCompensationProbeAdapterUpdateEventArgs e)
        {
            EventHandler<SphereCompensationProbeAdapterUpdateEventArgs> handler = SphereCompensationProbeAdapterUpdate;
            if (handler != null)
                handler(sender, e);
        }
    }
}
