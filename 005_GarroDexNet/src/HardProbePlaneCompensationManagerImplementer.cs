/*
 * Relays hard-probe plane compensation progress, results, completion and errors from the unmanaged
 * API into four .NET events. The constructor that takes the API singleton stores it and then calls
 * SetupEvents. The internal Fire methods wrap raw values in event arguments and pass them to the
 * protected raise methods, which invoke whichever handlers are subscribed at that moment.
 */
using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    internal partial class HardProbePlaneCompensationManagerImplementer : IHardProbePlaneCompensationManager
    {
        private GarroDexApiSingleton the_api;
        /// <summary>
        /// Private delegate types whose signatures mirror the unmanaged update, completion, results
        /// and error notifications; each takes the unmanaged struct or enum exactly as it arrives.
        /// </summary>
        private delegate void HardProbePlaneUpdateCallback(GarroDexApiUnmanaged.HardProbePlaneCompensationUpdate update);
        private delegate void HardProbePlaneCompletedCallback();
        private delegate void HardProbePlaneResultsCallback(GarroDexApiUnmanaged.HardProbePlaneCompensationResult results);
        private delegate void HardProbePlaneErrorCallback(GarroDexApiUnmanaged.CompensationMessageType error);

        /// <summary>
        /// the_api is assigned before SetupEvents runs, so anything SetupEvents reads from the
        /// field already sees the singleton.
        /// </summary>
        internal HardProbePlaneCompensationManagerImplementer(GarroDexApiSingleton api)
        {
            the_api = api;

            // Set up all compensation-specific events
            SetupEvents();
        }
        /// <summary>
        /// Leaves the_api null and skips SetupEvents, so an instance built this way raises events
        /// only through direct Fire or raise calls.
        /// </summary>
        internal HardProbePlaneCompensationManagerImplementer()
        {
        }
        internal void FireOnHardProbePlaneCompensationErrorMessage(GarroDexApiUnmanaged.CompensationMessageType error)
        {
            raise_HardProbePlaneCompensationErrorMessage(this, new HardProbePlaneCompensationErrorEventArgs(error));
        }
        internal void FireOnHardProbePlaneCompensationCompleted()
        {
            // The completion argument is always true here; this path never builds a failure
            // variant.
            raise_HardProbePlaneCompensationCompleted(this, new HardProbePlaneCompensationCompleteEventArgs(true));
        }

        // IHardProbePlaneCompensationManager's Events
        public virtual event EventHandler<HardProbePlaneCompensationUpdateEventArgs> HardProbePlaneCompensationUpdate;
        protected virtual void raise_HardProbePlaneCompensationUpdate(object sender, HardProbePlaneCompensationUpdateEventArgs e)
        {
            // The delegate is copied into a local before the null test, so a handler removed on
            // another thread between the test and the call cannot leave a null to invoke.
            EventHandler<HardProbePlaneCompensationUpdateEventArgs> handler = HardProbePlaneCompensationUpdate;
            if (handler != null)
                handler(sender, e);
        }
        public virtual event EventHandler<HardProbePlaneCompensationCompleteEventArgs> HardProbePlaneCompensationCompleted;
        protected virtual void raise_HardProbePlaneCompensationCompleted(object sender, HardProbePlaneCompensationCompleteEventArgs e)
        {
            EventHandler<HardProbePlaneCompensationCompleteEventArgs> handler = HardProbePlaneCompensationCompleted;
            if (handler != null)
                handler(sender, e);
        }
        public virtual event EventHandler<HardProbePlaneCompensationResultsEventArgs> HardProbePlaneCompensationResults;
        protected virtual void raise_HardProbePlaneCompensationResults(object sender, HardProbePlaneCompensationResultsEventArgs e)
        {
            EventHandler<HardProbePlaneCompensationResultsEventArgs> handler = HardProbePlaneCompensationResults;
            if (handler != null)
                handler(sender, e);
        }
        public virtual event EventHandler<HardProbePlaneCompensationErrorEventArgs> HardProbePlaneCompensationErrorMessage;
        protected virtual void raise_HardProbePlaneCompensationErrorMessage(object sender, HardProbePlaneCompensationErrorEventArgs e)
        {
            EventHandler<HardProbePlaneCompensationErrorEventArgs> handler = HardProbePlaneCompensationErrorMessage;
            if (handler != null)
                handler(sender, e);
        }
   }
}
