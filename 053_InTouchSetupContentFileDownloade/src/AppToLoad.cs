/*
 * Holds one request to load an app: the app name, an optional version, a source channel and a
 * target channel. The constructor validates them once, and the get-only properties keep a built
 * instance from ever holding a blank app or channel.
 */
using System;
using Semver;

namespace InTouch.SetupContentFileDownloader
{
    public class AppToLoad
    {
        public string App { get; }
        public string Version { get; }
        public string Channel { get; }
        public string TargetChannel { get; }

        public AppToLoad(string app, string version, string channel, string targetChannel)
        {
            if (string.IsNullOrWhiteSpace(app))
                throw new ArgumentNullException(nameof(app));
            if (string.IsNullOrWhiteSpace(channel))
                throw new ArgumentNullException(nameof(channel));
            if (string.IsNullOrWhiteSpace(targetChannel))
                throw new ArgumentNullException(nameof(targetChannel));
            // A null or blank version is allowed and stored as given. A non-blank version must
            // parse as a semantic version under the Any style, or the constructor throws
            // ArgumentException.
            if (!string.IsNullOrWhiteSpace(version) && !SemVersion.TryParse(version, SemVersionStyles.Any, out _))
                throw new ArgumentException($"Invalid {nameof(version)} {version} for {app}");

            App = app;
            Version = version;
            Channel = channel;
            TargetChannel = targetChannel;
        }
    }
}
