/*
 * Shows the busy indicator as soon as it is constructed and hides it on Dispose, so a using block
 * keeps the indicator visible exactly for its scope.
 */
using GarroDex.Presentation.Services;
using System;

namespace GarroDex.Presentation
{
    public class BusyIndicator : IDisposable
    {
        private readonly IBusyIndicatorService _busyIndicatorService;

        public BusyIndicator(IBusyIndicatorService busyIndicatorService)
        {
            _busyIndicatorService = busyIndicatorService;

            _busyIndicatorService.ShowBusyIndicator();
        }

        public void Dispose()
        {
            _busyIndicatorService.HideBusyIndicator();
        }
    }
}
