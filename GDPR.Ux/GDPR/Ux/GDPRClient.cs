using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using GDPR.Core;
using Velnonor.Logging;

namespace GDPR.Ux
{
    internal class GDPRClient : IGDPRClient
    {
        private readonly IGDPRCoreClient _coreClient;
        private readonly ILogger _logger;

        public GDPRClient(IGDPRCoreClient coreClient, ILogger logger)
        {
            _coreClient = coreClient;
            _logger = logger;
        }

        public async Task<bool> Edit(GDPRUcxPayload payload, Action<UserControl, CancellationTokenSource> show, Action<GDPRResult> closed, CancellationTokenSource tokenSource)
        {
            var answer = new TaskCompletionSource<GDPRResult>();
            using var registration = tokenSource.Token.Register(() => answer.TrySetResult(GDPRResult.Undefined));

            var control = new GDPRControl(payload, result =>
            {
                Store(payload, result);
                answer.TrySetResult(result);
                closed(result);
            }, () => tokenSource.Cancel());

            show(control, tokenSource);

            return await answer.Task != GDPRResult.Undefined;
        }

        public Task<(UserControl control, ICommand submit, ICommand cancel)> GetEditControl(GDPRUcxPayload payload, Action<GDPRResult> onFinish)
        {
            var control = new GDPRControl(payload, onFinish, () => onFinish(GDPRResult.Undefined));
            return Task.FromResult<(UserControl, ICommand, ICommand)>((control, control.Submit, control.Cancel));
        }

        private void Store(GDPRUcxPayload payload, GDPRResult result)
        {
            var choice = result == GDPRResult.OptIn;
            foreach (var app in payload.Apps.Where(app => !_coreClient.TryUpdateForCurrentUser(app, choice)))
            {
                _logger.Warn("Could not store the usage-data choice {Choice} of {App}", choice, app);
            }
        }

        public void Dispose() => _coreClient.Dispose();
    }
}
