/*
 * Asks the user, through a modal window, which release channel to use for an app, and returns that
 * channel's name, version and commercial version. A view model built over the flow, the
 * environment and the window supplies the channel list and the target values. The view model is
 * disposed in the finally block, whether the method returns early, returns after the dialog or
 * exits by exception.
 */
using Velnonor.Logging;
using Flow.Reactive;
using InTouch.App.Services.Dialogs;
using InTouch.App.ViewModels;
using InTouch.App.Views;
using InTouch.Conventions;
using InTouch.Logging;
using System;
using System.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

#nullable enable
namespace InTouch.App.Services.Dialogs
{
    internal class ChannelSelector : IChannelSelector
    {
        readonly IFlow _flow;
        readonly ILogger _logger;
        readonly IApplicationEnvironment _environment;

        public async Task<(string Name, string Version, string CommercialVersion)> SelectChannelFor(string app)
        {
            ChannelSelectorView window = new()
            {
                Owner = System.Windows.Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            var model = new ChannelSelectorViewModel(app, _flow, _environment, window);

            try
            {
                // With exactly one available channel, the window is never shown and that channel's
                // targets are returned at once.
                if (model.AvailableChannels.Value.Count() == 1)
                {
                    return (model.TargetChannel.Value, model.TargetVersion.Value, model.TargetCommercialVersion.Value);
                }

                bool? option = null;
                // ShowDialog runs through the application dispatcher. A null or false result
                // counts as a cancel.
                await System.Windows.Application.Current.Dispatcher.InvokeAsync(() => option = window.ShowDialog());
                bool update = (option is not null) ? option.Value : false;

                string message = update ? $"User choice for '{app}' channel was '{model.SelectedChannel.Value}'" : $"User aborted channel selection";
                _logger.LogService(message, nameof(ChannelSelector));

                // On cancel, the default tuple is returned, so all three strings are null; callers
                // must check for this.
                return !update ? default : (model.TargetChannel.Value, model.TargetVersion.Value, model.TargetCommercialVersion.Value);
            }
            finally
            {
                ((IDisposable)model)?.Dispose();
            }
        }

        public ChannelSelector(IFlow flow, ILogger logger, IApplicationEnvironment environment)
        {
            _flow = flow;
            _logger = logger;
            _environment = environment;
        }
    }
}
