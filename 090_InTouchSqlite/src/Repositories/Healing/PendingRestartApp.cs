/*
 * Immutable holder for an app awaiting restart: its name, channel, version, operation context, a
 * cache string and whether it can resume. All values are fixed in the constructor without any
 * checks.
 */
using InTouch.DTO;

namespace InTouch.Sqlite.Repositories.Healing
{
    public class PendingRestartApp
    {
        public PendingRestartApp(
            string name,
            string channel,
            string version,
            OperationContext context,
            string cache,
            bool canResume)
        {
            Name = name;
            Channel = channel;
            Version = version;
            Context = context;
            Cache = cache;
            CanResume = canResume;
        }

        public string Name { get; }

        public string Channel { get; }

        public string Version { get; }

        public OperationContext Context { get; }

        public string Cache { get; }

        public bool CanResume { get; }
    }
}
