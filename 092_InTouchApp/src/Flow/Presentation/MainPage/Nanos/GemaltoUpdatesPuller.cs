/*
 * Polls the license client on a timer and republishes each result as a GEMALTOStatusUpdate event.
 * Connect hands the Trigger stream to Trigger.Notify, which wraps each CheckLicenseStatus result
 * in an update.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Flow.Reactive.Services;
using Flow.Rx.Extensions;
using InTouch.App.Flow.Presentation.MainPage.Streams;
using InTouch.Client.Clients;
using InTouch.Client.Clients.License;
using InTouch.DTO;
using Unit = System.Reactive.Unit;


namespace InTouch.App.Flow.Presentation.MainPage.Nanos
{
    internal class GemaltoUpdatesPuller : TriggerNano<CheckLicenseStatus>
    {
        private readonly ILicenseClient _client;

        public GemaltoUpdatesPuller(IInTouchClientFactory factory)
        {
            _client = factory.GenerateLicenseClient();
        }

        public override IObservable<Unit> Connect()
            => Trigger.Notify<CheckLicenseStatus, GEMALTOStatusUpdate>(this, status => new GEMALTOStatusUpdate(status));

        /// <summary>
        /// The first tick comes after two seconds and then one every two minutes. ConcatSelect
        /// turns each tick into the awaited license check.
        /// </summary>
        protected override IObservable<CheckLicenseStatus> Trigger => 
            Observable.Timer(TimeSpan.FromSeconds(2), TimeSpan.FromMinutes(2))
            .ConcatSelect(_=> _client.CheckLicenseStatus().ToObservable());

    }
}
