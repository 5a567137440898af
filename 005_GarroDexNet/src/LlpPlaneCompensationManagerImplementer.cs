/*
 * Bridges laser line probe plane compensation notifications from the unmanaged API into three .NET
 * events: guidance updates, results and completion. The constructor that takes the API singleton
 * stores it and calls SetupEvents. Only completion has an internal Fire wrapper, and it always
 * reports success. Each raise method invokes the handlers subscribed at the time of the call.
 */
using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    internal partial class LlpPlaneCompensationManagerImplementer : ILaserLineProbePlaneCompensationManager
    {
        private GarroDexApiSingleton the_api;
        private delegate void PlaneCompensationUpdateCallback(GarroDexApiUnmanaged.LlpPlaneCompensationUpdateGuidance update);
        private delegate void PlaneCompensationCompletedCallback();
        /// <summary>
        /// Unlike the other callbacks, the results signature carries a pixel offset alongside the
        /// compensation packet.
        /// </summary>
        private delegate void PlaneCompensationResultsCallback(GarroDexApiUnmanaged.ProbeCompensationPacket results, double pixel_offset);

        /// <summary>
        /// The field is assigned before SetupEvents, so the singleton is available once setup
        /// begins.
        /// </summary>
        internal LlpPlaneCompensationManagerImplementer(GarroDexApiSingleton api)
        {
            the_api = api;

            // Set up all compensation-specific events
            SetupEvents();
        }
        /// <summary>
        /// Builds an instance with no singleton and without calling SetupEvents.
        /// </summary>
        internal LlpPlaneCompensationManagerImplementer()
        {
        }
        internal void FireOnLaserLineProbePlaneCompensationCompleted()
        {
            raise_LaserLineProbePlaneCompensationCompleted(this, new LaserLineProbePlaneCompensationCompleteEventArgs(true));
        }

        // ILaserLineProbePlaneCompensationManager's Events
        public virtual event EventHandler<LaserLineProbePlaneCompensationResultsEventArgs> LaserLineProbePlaneCompensationResults;
        protected virtual void raise_LaserLineProbePlaneCompensationResults(object sender, LaserLineProbePlaneCompensationResultsEventArgs e)
        {
            // The handler list is copied into a local so the null check and the invocation see the
            // same delegate, even if subscribers change concurrently.
            EventHandler<LaserLineProbePlaneCompensationResultsEventArgs> handler = LaserLineProbePlaneCompensationResults;
            if (handler != null)
                handler(sender, e);
        }
        public virtual event EventHandler<LaserLineProbePlaneCompensationUpdateEventArgs> LaserLineProbePlaneCompensationUpdate;
        protected virtual void raise_LaserLineProbePlaneCompensationUpdate(object sender, LaserLineProbePlaneCompensationUpdateEventArgs e)
        {
            EventHandler<LaserLineProbePlaneCompensationUpdateEventArgs> handler = LaserLineProbePlaneCompensationUpdate;
            if (handler != null)
                handler(sender, e);
        }
        public virtual event EventHandler<LaserLineProbePlaneCompensationCompleteEventArgs> LaserLineProbePlaneCompensationCompleted;
        protected virtual void raise_LaserLineProbePlaneCompensationCompleted(object sender, LaserLineProbePlaneCompensationCompleteEventArgs e)
        {
            EventHandler<LaserLineProbePlaneCompensationCompleteEventArgs> handler = LaserLineProbePlaneCompensationCompleted;
            if (handler != null)
                handler(sender, e);
        }
    }
}
