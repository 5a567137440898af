/*
 * Serves as the managed entry point for finding arms. It returns an IGarroDex either for the first
 * detected arm or for a given serial number, using helper methods of this partial class. It raises
 * arm connect and disconnect events through copy-then-invoke helpers. The constructor stores the
 * factory before calling SetupEvents, so that call already sees the factory.
 */
using System;

using GarroDex.Interfaces;
using System.Timers;








namespace GarroDex.Net
{
    internal partial class GarroDexManagerImplementer : IGarroDexManager
    {
        internal GarroDexInterfaceFactory theFactory;

        public virtual IGarroDex GetFirstDetectedGarroDex()
        {

            // Returns the helper's result as the interface type.
            return GetFirstDetectedGarroDexImplementer();

        }

        public virtual IGarroDex GetGarroDex(string serial_number)
        {
            // Null and empty serials are both rejected before any lookup, so
            // GetGarroDexImplementer never sees them. The parameter name passed to the exception
            // differs from the method's own parameter name.
            if (string.IsNullOrEmpty(serial_number))
                throw new ArgumentException("IGarroDexManager.GetGarroDex - serial number is null or empty.", "garroDexSerialNumber");

            return GetGarroDexImplementer(serial_number);

        }

        public virtual event EventHandler<GarroDexConnectedEventArgs> GarroDexConnected;

        /// <summary>
        /// Copies the handler list before the null check; with no subscribers nothing happens.
        /// </summary>
        protected virtual void raise_GarroDexConnected(object sender, GarroDexConnectedEventArgs e)
        {
            EventHandler<GarroDexConnectedEventArgs> invocationListHandler = this.GarroDexConnected;
            if (invocationListHandler != null)
            {
                invocationListHandler(sender, e);
            }
        }
        public virtual event EventHandler<GarroDexDisconnectedEventArgs> GarroDexDisconnected;

        protected virtual void raise_GarroDexDisconnected(object sender, GarroDexDisconnectedEventArgs e)
        {
            EventHandler<GarroDexDisconnectedEventArgs> invocationListHandler = this.GarroDexDisconnected;
            if (invocationListHandler != null)
            {
                invocationListHandler(sender, e);
            }
        }

        /// <summary>
        /// Native event callback signature: an integer event id plus a pointer to a std.gt
        /// serial-number value, which is why it needs an unsafe context.
        /// </summary>
        internal unsafe delegate void GetEventUpdate(int event_id, std.gt* serial_number);



        internal GarroDexManagerImplementer(GarroDexInterfaceFactory factory)
        {

            this.theFactory = factory;
            SetupEvents();

        }

        /// <summary>
        /// Leaves theFactory null and does not call SetupEvents.
        /// </summary>
        internal GarroDexManagerImplementer()
        {


        }
    }
}
