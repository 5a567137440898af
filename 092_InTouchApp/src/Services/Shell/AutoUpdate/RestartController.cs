/*
 * Reacts to uninstall, update and reboot messages from the message aggregator by showing a closing
 * prompt, then either relaunching the app from an updated location or shutting it down. Each Read
 * handler pushes a SystemEvent into a private subject. From that subject the constructor derives
 * the Closing flag, a translated Title and Message, and two subscriptions that run a countdown and
 * then the chosen exit path. The instance subscribes itself to the aggregator on construction and
 * unsubscribes in Dispose, so it keeps receiving messages until disposed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows;
using VELNONOR.Presentation;
using InTouch.App.Flow.Translation.Streams;
using InTouch.Configurations.Client.Clients;
using InTouch.Configurations.Client.Clients.Information;
using InTouch.Conventions;
using InTouch.DTO;
using InTouch.IPC.DTOs.ApplicationEvents;
using InTouch.IPC.DTOs.UninstallEvents;
using InTouch.IPC.Subscriber.Messaging;
using InTouch.IPC.Subscriber.Messaging.Messages;
using Reactive.Bindings;
using static InTouch.Conventions.VersionParser;
using static Flow.Reactive.ReactiveProperty.ReactivePropertyExtensions;
using static Flow.Rx.Extensions.RxExtensions;
using InTouch.Logging;

namespace InTouch.App.Services.Shell.AutoUpdate
{
    internal class RestartController
        : IRestartController,
          IShellService,
          IReadMessage<SystemUninstallStarted>,
          IReadMessage<SystemUpdated>,
          IReadMessage<SystemReboot>,
          IDisposable
    {
        /// <summary>
        /// Idle is the only value that maps Closing to false, and it is filtered out of the action
        /// stream, so it never produces a title, message or exit.
        /// </summary>
        private enum SystemEvent
        {
            Uninstall,
            Update,
            Idle,
            Reboot
        }

        private readonly IMessageAggregator _messageAggregator;
        private readonly Velnonor.Logging.ILogger _logger;
        /// <summary>
        /// Every Read handler emits into this subject, and Closing, Title, Message and both exit
        /// subscriptions all derive from it.
        /// </summary>
        private Subject<SystemEvent> CloseIssuer { get; }
        private CompositeDisposable Properties { get; } = new();
        private CompositeDisposable Subscriptions { get; } = new();

        public ReadOnlyReactiveProperty<bool> Closing { get; }

        public ReactiveProperty<string> Title { get; }
        public ReactiveProperty<string> Message { get; }

        /// <summary>
        /// A cold observable, so each subscriber gets its own countdown; subscribers here ignore
        /// the values and act only on completion, which is signalled inside the subscribe call
        /// itself.
        /// </summary>
        private static IObservable<long> ShutdownTimer
        {
            get
            {
                return Observable.Create<long>(observer =>
                                               {
                    TimeSpan timeSpan = TimeSpan.FromSeconds(3);
                    // Three seconds at ten steps per second gives Range(0, 30), ticks 0 through
                    // 29.
                    Enumerable.Range(0, (int)(timeSpan.TotalSeconds * 10))
                              .Do(tick =>
                              {
                                  // Remaining milliseconds for this tick, e.g. tick 5 gives 3000 -
                                  // 5 * 100 = 2500, and the last tick, 29, gives 100.
                                  long leftover = (long)timeSpan.TotalMilliseconds - tick * 100;

                                  observer.OnNext(leftover);
                                  Task.Delay(100).Wait();
                              });

                    observer.OnCompleted();

                    return () =>
                    {
                    };
                });
            }
        }

        public RestartController(
            IInTouchConfigurationsClientFactory configurationsFactory,
            IMessageAggregator messageAggregator,
            Velnonor.Logging.ILogger logger,
            global::Flow.Reactive.IFlow flow)
        {
            _messageAggregator = messageAggregator;
            _logger = logger;

            // Blocks until the aggregator subscription completes before the rest of the
            // constructor runs.
            _messageAggregator.SubscribeAsync(this).Wait();

            CloseIssuer = new Subject<SystemEvent>()
                          .DisposeOn(Properties);

            // Closing is true for any event other than Idle and holds the latest value for
            // bindings.
            Closing = CloseIssuer
                      .Select(reason => reason != SystemEvent.Idle)
                      .ToReadOnlyReactiveProperty()
                      .DisposeOn(Properties);

            var action = CloseIssuer.Where(reason => reason != SystemEvent.Idle);

            // Each non-idle reason maps to a translated title stream bound through the flow, and
            // Merge flattens those inner streams into Title; Update uses RebootPromptTitle and
            // Reboot uses RebootOnFailurePromptTitle.
            Title = action
                    .Select(reason =>
                     {
                             switch (reason)
                             {
                                 case SystemEvent.Uninstall:
                                     return flow.Bind(translations => translations.ResourceOrDefault("UninstallPromptTitle"),
                                                      Properties);
                                 case SystemEvent.Update:
                                     return flow.Bind(translations => translations.ResourceOrDefault("RebootPromptTitle"),
                                                      Properties);
                                 case SystemEvent.Reboot:
                                     return flow.Bind(translations => translations.ResourceOrDefault("RebootOnFailurePromptTitle"),
                                                      Properties);
                                 default:
                                     return Observable.Return(string.Empty);
                             }
                     })
                    .Merge()
                    .ToReactiveProperty()
                    .AddToDisposables(Properties);

            // Only a Reboot event carries body text; Uninstall and Update set Message to an empty
            // string.
            Message = action
                      .Select(reason =>
                       {
                               if (reason == SystemEvent.Reboot)
                                   return flow.Bind(translations => translations.ResourceOrDefault("RebootOnFailurePromptMessage"),
                                                    Properties);
                               return Observable.Return(string.Empty);
                       })
                      .Merge()
                      .ToReactiveProperty()
                      .AddToDisposables(Properties);

            // Update and Reboot both relaunch from the updated app once the countdown completes;
            // the configuration factory is captured here and used only at that point.
            action.Where(reason => reason == SystemEvent.Update ||
                                   reason == SystemEvent.Reboot)
                  .Subscribe(_ =>
                  {
                      ShutdownTimer.Subscribe(_ => { },
                                              () => StartRebootApp(configurationsFactory));
                  })
                  .DisposeOn(Subscriptions);

            // Uninstall does not relaunch; once the countdown completes, the application is shut
            // down.
            action.Where(reason => reason == SystemEvent.Uninstall)
                  .Subscribe(_ =>
                  {
                      ShutdownTimer.Subscribe(_ => { },
                                              () => ShutdownForUninstall());
                  })
                  .DisposeOn(Subscriptions);
        }

        /// <summary>
        /// Releases the reactive properties and exit subscriptions, then blocks on the aggregator
        /// unsubscribe.
        /// </summary>
        public void Dispose()
        {
            Properties?.Dispose();
            Subscriptions?.Dispose();

            _messageAggregator.UnsubscribeAsync(this).Wait();
        }

        /// <summary>
        /// Launches the new executable only when its path was resolved and the file exists on disk;
        /// each failure is logged and ends the restart without launching anything.
        /// </summary>
        private void StartRebootApp(IInTouchConfigurationsClientFactory configurationsFactory)
        {
            var infoClient = configurationsFactory.GenerateInformationClient();

            FileInfo? updateApp = GetUpdateAppFile(infoClient);
            if (updateApp == null)
            {
                _logger.LogServiceError("Could not launch updated instance, not able to determine new file path",
                                        nameof(RestartController));
                return;
            }

            if (!updateApp.Exists)
            {
                _logger.LogServiceError($"Could not launch updated instance since '{updateApp.FullName}' does not exist",
                                        nameof(RestartController));
                return;
            }

            _logger.LogService($"Launching updated instance from '{updateApp.FullName}'",
                               nameof(RestartController));

            LaunchUpdatedInstance(updateApp);
        }

        /// <summary>
        /// Returns null on any failure, including exceptions, after logging it, so the caller needs
        /// only a null check.
        /// </summary>
        private FileInfo? GetUpdateAppFile(IInformationClient infoClient)
        {
            try
            {
                string? currentAppPath = infoClient.GetApplicationFolderPath(InTouchService.ShortName);
                if (currentAppPath == null)
                {
                    _logger.LogServiceError($"Could not determine the updated InTouch App location",
                                            nameof(RestartController));
                    return null;
                }

                // Treats the last segment of the configured application folder as its version
                // folder and the rest as the base path, e.g. base\2.0 splits into version 2.0 and
                // base base.
                string[] split = currentAppPath.Split(Path.DirectorySeparatorChar);
                string currentVersion = split.Last();
                string basePath = Path.Combine(split.Except(new[] {currentVersion}).ToArray());

                string appFile = Path.GetFileNameWithoutExtension(GetType().Assembly.Location) + ".exe";
                string? currentFolder = Path.GetDirectoryName(GetType().Assembly.Location);
                if (currentFolder == null)
                {
                    _logger.LogServiceError($"Could not determine the current InTouch App location",
                                            nameof(RestartController));
                    return null;
                }

                // Removes the base path from the running executable's full path, e.g.
                // base\1.9\App.exe leaves \1.9\App.exe, which splits into an empty first part, 1.9
                // and App.exe.
                string pathAfterBase = Path.Combine(currentFolder, appFile).Replace(basePath, string.Empty);
                var parts = pathAfterBase.Split(Path.DirectorySeparatorChar);
                // With one part or fewer, no separator is left, so no version folder can be read.
                if (parts.Length <= 1)
                {
                    _logger.LogServiceError(
                        $"Could not determine new InTouch App file path, current path is not in the expected format {pathAfterBase}",
                        nameof(RestartController));
                    return null;
                }

                // Takes the last two parts as the version folder and file name, so the example
                // above yields currentAppPath\1.9\App.exe.
                string version = parts[parts.Length - 2];
                string file = parts[parts.Length - 1];

                return new FileInfo(Path.Combine(currentAppPath, version, file));
            }
            catch (Exception)
            {
                _logger.LogServiceError(
                    $"Could not determine new InTouch App file path",
                    nameof(RestartController));

                return null;
            }
        }

        /// <summary>
        /// Starts the executable from its own folder with the --updated argument and without the
        /// shell; a file with no parent folder throws instead of starting.
        /// </summary>
        private static bool LaunchUpdatedInstance(FileInfo updateApp)
        {
            var info = new ProcessStartInfo
                       {
                           FileName = updateApp.FullName,
                           WorkingDirectory = updateApp.Directory?.FullName ?? throw new Exception($"Missing folder for launching updated app '{updateApp.FullName}'"),
                           UseShellExecute = false,
                           Arguments = "--updated"
                       };

            return Process.Start(info) != null;
        }

        private void ShutdownForUninstall()
        {
            _logger.LogService("Shutting down application for uninstall",
                               nameof(RestartController));

            Application.Current.Shutdown();
        }

        public void Read(SystemUninstallStarted message)
        {
            CloseIssuer.OnNext(SystemEvent.Uninstall);
            _logger.LogService("Forwarded system uninstall signal",
                               nameof(RestartController));
        }

        /// <summary>
        /// Ignores an update whose version equals the one GetVersionFromAppPathOrFileInfo returns,
        /// so no restart is prompted in that case.
        /// </summary>
        public void Read(SystemUpdated message)
        {
            string? currentVersion = GetVersionFromAppPathOrFileInfo();
            if (message.Version == currentVersion)
                return;

            CloseIssuer.OnNext(SystemEvent.Update);
            _logger.LogService("Forwarded system update signal",
                               nameof(RestartController));
        }

        public void Read(SystemReboot message)
        {
            CloseIssuer.OnNext(SystemEvent.Reboot);
            _logger.LogService("Forwarded system reboot signal",
                               nameof(RestartController));
        }
    }
}
