/*
 * Holds the API singleton it is given and two flags for the base-impact and temperature-humidity
 * log threads, both false at construction.
 */
namespace GarroDex.Net
{

    internal class GarroDexProductionEventsNativeInterface
    {
        internal GarroDexApiSingleton the_api;
        internal bool base_impact_log_thread_started;
        internal bool temp_hum_log_thread_started;
 
        internal GarroDexProductionEventsNativeInterface(GarroDexApiSingleton api)
        {
            this.the_api = api;
            this.base_impact_log_thread_started = false;
            this.temp_hum_log_thread_started = false;
        }
    }
}
