/*
 * Tests the consent client that a GDPRCoreClientFactory builds, with three small providers: a
 * settings-file location in a per-test temp folder, no location and no environment variables. The
 * first test stores choices through the client and then reads the file back through a separate
 * SettingsRepository. The second checks the first value that GDPRFor yields.
 */
using GDPR.Core;
using GDPR.Core.Services.Localization;
using GDPR.Core.Services.Settings;
using System.Reactive.Linq;
using Xunit;

namespace Foundation.Tests
{
    public class GdprTests : IDisposable
    {
        // The global.settings file lives under %ProgramData%; here it is pointed at a temp folder.
        private sealed class TempConventions : IConventionsProvider
        {
            /// <summary>
            /// The FileInfo is built from the path it is given, so the factory and the later
            /// repository each read through their own instance of the same file.
            /// </summary>
            public TempConventions(string file) => Settings = new FileInfo(file);
            public FileInfo Settings { get; }
        }

        private sealed class NoLocation : ILocalizationProvider
        {
            public GeoLocationInfo CurrentLocation => default;
        }

        private sealed class NoVariables : IEnvironmentVariables
        {
            /// <summary>
            /// Every variable reads as null, whatever its name.
            /// </summary>
            public string this[string variable] => null;
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder, and Dispose
        /// removes it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "gdpr-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        private GDPRCoreClientFactory NewFactory()
        {
            // A settings file that already exists skips the Windows-only ACL step of its creation.
            Directory.CreateDirectory(_folder);
            var file = Path.Combine(_folder, "global.settings");
            if (!File.Exists(file))
            {
                // The unrelated key lets the update test check that writing choices keeps the
                // other settings in the file.
                File.WriteAllText(file, "{\"other\": 1}");
            }

            return new GDPRCoreClientFactory(new TempConventions(file), new NoLocation(), new NoVariables());
        }

        [Fact]
        public void TryUpdate_stores_the_choice_per_app_and_user_beside_other_global_settings()
        {
            using var factory = NewFactory();
            using var client = factory.NewGDPRCoreClient();

            // The two calls spell the app name differently; the reads below with "INTOUCH" show
            // that the app is matched regardless of case, while each user keeps their own entry.
            Assert.True(client.TryUpdate("InTouch", "DOMAIN\\ann", false));
            Assert.True(client.TryUpdate("intouch", "DOMAIN\\bob", true));

            // A new repository reads the file from disk, so the asserts check what was stored in
            // the file.
            var settings = new SettingsRepository(new TempConventions(Path.Combine(_folder, "global.settings"))).ReadSettings();
            Assert.False(settings.ChoiceFor("InTouch", "DOMAIN\\ann"));
            Assert.True(settings.ChoiceFor("INTOUCH", "DOMAIN\\bob"));
            // A user with no stored choice gives null, not false.
            Assert.Null(settings.ChoiceFor("InTouch", "DOMAIN\\carl"));
            Assert.Contains("\"other\"", File.ReadAllText(Path.Combine(_folder, "global.settings")));
            // A blank user name throws instead of returning false.
            Assert.Throws<ArgumentException>(() => client.TryUpdate("InTouch", " ", true));
        }

        [Fact]
        public void GDPRFor_answers_no_consent_and_not_influenced_off_Windows()
        {
            using var factory = NewFactory();
            using var client = factory.NewGDPRCoreClient();

            // FirstAsync().Wait() blocks until the observable yields its first value.
            var answer = client.GDPRFor("InTouch", "ann").FirstAsync().Wait();

            Assert.Equal((false, false), answer);
        }
    }
}
