/*
 * Holds the interface factory and a newly constructed GarroDexApiSingleton of its own.
 * current_serial_number is set by neither constructor, so it starts null.
 */
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    internal partial class ProbesListImplementer : IProbesList
    {
        #region Attributes

        private GarroDexInterfaceFactory the_factory;
        private GarroDexApiSingleton offline_api;
        private string current_serial_number;

        #endregion
        #region Constructors

        internal ProbesListImplementer(GarroDexInterfaceFactory factory)
        {
            this.the_factory = factory;
            this.offline_api = new GarroDexApiSingleton();
        }


        internal ProbesListImplementer()
        {
        }

        #endregion
    }
}
