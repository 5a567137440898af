/*
 * Writes the session's selected language LCID into the global settings file through the settings
 * adapter. It is a single call with nothing to abort. If it throws, SetupTask.Run reports Failed,
 * or Canceled if cancellation happened.
 */
using System;
using Velnonor.Logging;
using InTouch.Bootstrap.Services.Adapters;
using InTouch.Bootstrap.Services.InstallSession;

namespace InTouch.Bootstrap.Services.Tasks
{
    internal class StoreLanguagePreference : SetupTask, IExecutionTask
    {
        private readonly IInstallSession _session;
        private readonly IGlobalSettingsAdapter _globalSettingsAdapter;

        internal StoreLanguagePreference(string taskName, IInstallSession session, IGlobalSettingsAdapter globalSettingsAdapter, ILogger logger, ICancellationSource cancellationSource)
            : base(taskName, logger, cancellationSource)
        {
            _session = session;
            _globalSettingsAdapter = globalSettingsAdapter;
        }

        protected override void AbortWork()
        {
        }
        
        public override (TaskResult, string[]) DoWork()
        {
            _globalSettingsAdapter.UpsertCultureInSettingsFile(_session.SelectedLanguageLcid);
            return (TaskResult.Success, Array.Empty<string>());
        }
    }
}
