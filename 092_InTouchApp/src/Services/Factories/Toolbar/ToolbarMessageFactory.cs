/*
 * Builds the toolbar's three status messages: an offline indicator driven by the server monitor, a
 * service-down indicator driven by the service monitor, and a loading message that follows the
 * catalogue refresh status. Each text is a translated resource bound through the flow. Every
 * binding and reactive property goes into one shared disposable container, so disposing the
 * factory tears down all messages it has created.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Flow.Reactive;
using InTouch.App.Flow.Presentation.MainPage.Streams;
using InTouch.App.Flow.Translation.Streams;
using InTouch.App.ViewModels;
using InTouch.ServiceMonitor.Monitor.Server;
using InTouch.ServiceMonitor.Monitor.Service;
using static Flow.Reactive.ReactiveProperty.ReactivePropertyExtensions;
using static Flow.Rx.Extensions.RxExtensions;

namespace InTouch.App.Services.Factories.Toolbar
{
    public class ToolbarMessageFactory : IToolbarMessageFactory, IDisposable
    {
        private readonly IFlow _flow;
        private readonly IServerMonitor _serverMonitor;
        private readonly IServiceMonitor _serviceMonitor;

        /// <summary>
        /// Collects every binding and reactive property that CreateAll makes; repeated CreateAll
        /// calls keep adding to it, and everything is released together only in Dispose.
        /// </summary>
        private readonly CompositeDisposable _properties = new();

        public ToolbarMessageFactory(IFlow flow,
                                     IServerMonitor serverMonitor,
                                     IServiceMonitor serviceMonitor)
        {
            _flow = flow;
            _serverMonitor = serverMonitor;
            _serviceMonitor = serviceMonitor;
        }

        public IReadOnlyCollection<IToolBarMessage> CreateAll()
        {
            var offlineMessage = new ToolBarMessageViewModel(_serverMonitor,
                                                             _flow.Bind(t =>
                                                                            t.ResourceOrDefault("Offline_Indicator"),
                                                                        _properties),
                                                             "Device-Wifi-Off");

            var serviceMessage = new ToolBarMessageViewModel(_serviceMonitor,
                                                             _flow.Bind(t =>
                                                                            t.ResourceOrDefault("InTouchService_Down"),
                                                                        _properties),
                                                             "Action-Error");

            // Publish with RefCount shares one upstream subscription to the refresh query among
            // its subscribers and drops it when the last one unsubscribes.
            var refreshEvents =
                _flow
                    .Query<RefreshInTouchData>()
                    .Select(x => x.Status)
                    .Publish()
                    .RefCount();

            // The loading flag is true only while the refresh status is Checking; any other status
            // sets it false.
            var refreshMessage =
                new ToolBarLoadingMessageViewModel(_flow.Bind(t => t.ResourceOrDefault("RefreshCatalogue_Connecting"),
                                                              _properties),
                                                   refreshEvents.Select(l => l == RefreshIconStatus.Checking)
                                                                .ToReactiveProperty(_properties));

            // The list order puts the service message first, then offline, then refresh.
            return new List<IToolBarMessage>
                   {
                       serviceMessage,
                       offlineMessage,
                       refreshMessage
                   };
        }

        public void Dispose()
        {
            _properties.Dispose();
        }
    }
}
