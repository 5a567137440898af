/*
 * Turns setup-service messages into a single percentage. StartProgress subscribes to the broadcast
 * channel and emits the current value, and EndProgress unsubscribes. A flag makes repeated calls
 * to either one do nothing. Each listened app keeps its own percentage. A step start lifts it to a
 * fixed starting value, step progress is mapped into a download band, and completion sets it to
 * 100. After any change, the integer average over all apps is raised as a Percent event.
 */
using System.Collections.Generic;
using System.Linq;
using Velnonor.Logging;
using InTouch.IPC.Common;
using InTouch.IPC.DTOs.ApplicationEvents;
using InTouch.IPC.DTOs.OperationEvents;
using InTouch.IPC.Subscriber.Messaging;
using InTouch.IPC.Subscriber.Messaging.Messages;

namespace InTouch.Bootstrap.Services.Tasks.Progress
{
    public class AppProgressInfo
    {
        public AppProgressInfo(string name)
        {
            Name = name;
        }

        public string Name { get;  }
        public int CurrentProgress { get; private set; }

        public  void  UpdateProgress(int progressPercentage)
        {
            CurrentProgress = progressPercentage;
        }

    }

    /// <summary>
    /// Reports progress while a list of applications is installing or upgrading
    /// </summary>
    /// <remarks>
    /// The type used is <see cref="ProgressEventArgs"/>.
    /// </remarks>
    internal class InTouchActivityProgress : IProgressReporter,
        IReadMessage<OperationStepProgressStarted>, IReadMessage<OperationStepProgress>, IReadMessage<OperationCompleted>, IReadMessage<SystemUpdated>

    {
        private readonly ILogger _logger;
        private readonly IMessageAggregator _messageAggregator;
        /// <summary>
        /// Download progress fills a 50-point band starting at this step's value of 20, so it runs
        /// from 20 up to 70, where CreateNewVersionFolder begins.
        /// </summary>
        private const string _downloadProgressKey = "DownloadFilesFromManifest";
        private const int _downloadProgressWeight = 50;
        private bool _startedToCollectProgress;

        public event ProgressEventHandler OnProgress;

        /// <summary>
        /// Starting percentage per step id. A step start only raises an app's progress, never
        /// lowers it, and step ids not in this table are ignored.
        /// </summary>
        private readonly Dictionary<string, int> _progressStartValue = new()
        {
            { "NoOp", 5 },
            { "InstallRelatedApps", 10 },
            {_downloadProgressKey, 20 },
            { "CreateNewVersionFolder", 70 },
            { "InstallPreRequisites", 83 },
            { "PrepareToStage", 84 },
            { "SoftLinkVersionFolder", 86 },
            { "CreateShortcuts", 88 },
            { "AddAppToRegistry", 90 },
            { "UpdateFirewallRules", 92 },
            { "InstallWindowsService", 96 },
            { "ApplyRetentionPolicy", 98 },
        };

        private readonly List<AppProgressInfo> _appProgresses;

        public InTouchActivityProgress(IEnumerable<string> appNameToListen, ILogger logger, IMessageAggregator messageAggregator)
        {
            _logger = logger;
            _messageAggregator = messageAggregator;
            _appProgresses = new List<AppProgressInfo>();
            foreach (var name in appNameToListen)
            {
                _appProgresses.Add(new AppProgressInfo(name));
            }
        }

        public void EndProgress()
        {
            if (!_startedToCollectProgress)
            {
                return;
            }

            _startedToCollectProgress = false;
            // Blocks until the unsubscribe completes, so no message handler runs for this reporter
            // after EndProgress returns.
            _messageAggregator.UnsubscribeAsync(this).Wait();
        }

        public void StartProgress()
        {
            if (_startedToCollectProgress)
            {
                return;
            }

            _startedToCollectProgress = true;
            _messageAggregator.SubscribeAsync(this, Broadcast.HostName, Broadcast.DefaultChannel).Wait();
            _logger.Debug("Subscribed to setup service console");
            // Emits the current average at once, which is 0 on a first start.
            RaiseProgress();
        }

        private void RaiseProgress()
        {
            // Integer division truncates. For example, apps at 100 and 33 give 133 / 2 = 66.
            var currentProgess = _appProgresses.Sum(o => o.CurrentProgress) / _appProgresses.Count ;
            // The total is 100 and the window is the full 0–100 range, so both the current and the
            // global percentage equal the computed value.
            OnProgress?.Invoke(this, new ProgressEventArgs(ProgressType.Percent, currentProgess, 100, 0, 100));
        }

        private bool HandleOnCompleted(string appName)
        {
            // App names match case-insensitively; messages for apps not being listened to change
            // nothing.
            var progressInfo = _appProgresses.FirstOrDefault(o => o.Name.Equals(appName, StringComparison.InvariantCultureIgnoreCase));
            if (progressInfo == null)
            {
                return false;
            }
            progressInfo.UpdateProgress(100);
            return true;
        }

        private bool HandleOnStepProgressStarted(OperationStepProgressStarted operationStepProgressStarted)
        {
            // StepId is turned into a string so it can match the dictionary keys.
            var stepId = operationStepProgressStarted.StepId.ToString();
            var progressInfo = _appProgresses.FirstOrDefault(o => o.Name.Equals(operationStepProgressStarted.App.Name, StringComparison.InvariantCultureIgnoreCase));
            if (progressInfo == null)
            {
                return false;
            }

            if (_progressStartValue.ContainsKey(stepId) && progressInfo.CurrentProgress < _progressStartValue[stepId])
            {
                progressInfo.UpdateProgress(_progressStartValue[stepId]);
                return true;
            }
            return false;
        }

        private bool HandleOnProgress(OperationStepProgress operationStepProgress)
        {
            var progressInfo = _appProgresses.FirstOrDefault(o => o.Name.Equals(operationStepProgress.App.Name, StringComparison.InvariantCultureIgnoreCase));
            if (progressInfo == null)
            {
                return false;
            }
            // Every step-progress message is mapped into the download band, whichever step sent
            // it. For example, 30 of 120 gives 25%, then 20 + 25 × 50 / 100 = 32.5, stored as 32.
            var downloadFilesProgress = (double)operationStepProgress.ProgressAmount / operationStepProgress.ProgressTotal * 100;
            double updatedProgress = _progressStartValue[_downloadProgressKey] + (downloadFilesProgress * _downloadProgressWeight) / 100;
            // Only an increase is stored, so a late or repeated message cannot move the bar
            // backwards.
            if (updatedProgress > progressInfo.CurrentProgress)
            {
                progressInfo.UpdateProgress((int)updatedProgress);
                return true;
            }
            return false;
        }

        #region IReadMessage members

        /// <summary>
        /// An event is raised only when the handler actually changed an app's progress.
        /// </summary>
        public void Read(OperationStepProgressStarted message)
        {
            if (HandleOnStepProgressStarted(message))
            {
                RaiseProgress();
            }
        }
         public void Read(OperationStepProgress message)
        {
            if (HandleOnProgress(message))
            {
                RaiseProgress();
            }
        }

        public void Read(OperationCompleted message)
        {
            if (HandleOnCompleted(message.App.Name))
            {
                RaiseProgress();
           }
        }

        /// <summary>
        /// SystemUpdated always marks the app named InTouch as complete, whatever the message
        /// holds.
        /// </summary>
        public void Read(SystemUpdated message)
        {
            if (HandleOnCompleted(nameof(InTouch)))
            {
                RaiseProgress();
            }
        }

        #endregion
    }
}
