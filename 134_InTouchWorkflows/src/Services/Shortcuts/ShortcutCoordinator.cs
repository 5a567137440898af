using InTouch.Conventions;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.FilesManagement.Services.ShortCut;

namespace InTouch.Workflows.Services.Shortcuts
{
    /// <summary>
    /// Puts the manifest's shortcuts in the start menu folder (or on the common desktop when the
    /// shortcut's path says Desktop), pointing at the app's executable in its version folder.
    /// </summary>
    public class ShortcutCoordinator : IShortcutCoordinator
    {
        private readonly IShortcutManager _shortcutManager;

        public ShortcutCoordinator(IShortcutManager shortcutManager)
        {
            _shortcutManager = shortcutManager;
        }

        public void EnsureShortcutItems(Manifest manifest, bool isRepairing, CancellationToken token)
        {
            var target = Path.Combine(InTouchEnvironment.AppVersionRepositoryFolder(manifest.Name, manifest.FullVersionName),
                manifest.ExecutablePath ?? string.Empty);

            foreach (var shortcut in manifest.Shortcuts ?? Enumerable.Empty<Shortcut>())
            {
                token.ThrowIfCancellationRequested();
                var destination = DestinationOf(shortcut);

                // A repair makes the shortcut again, in case it points somewhere else now.
                if (isRepairing)
                {
                    _shortcutManager.DeleteShortcutIfItExists(shortcut.Name, destination);
                }

                Directory.CreateDirectory(destination);
                _shortcutManager.CreateShortcut(manifest.Name, shortcut.Name, shortcut.Description, destination, target,
                    shortcut.Args ?? manifest.ExecutableArgs);
            }
        }

        public void RemoveShortcutItems(Manifest manifest)
        {
            foreach (var shortcut in manifest.Shortcuts ?? Enumerable.Empty<Shortcut>())
            {
                _shortcutManager.DeleteShortcutIfItExists(shortcut.Name, DestinationOf(shortcut));
            }
        }

        private static string DestinationOf(Shortcut shortcut) =>
            string.Equals(shortcut.Path, InTouchEnvironment.Desktop, StringComparison.OrdinalIgnoreCase)
                ? InTouchEnvironment.CommonDesktop
                : Path.Combine(InTouchEnvironment.StartMenuRootFolder, shortcut.Path ?? string.Empty);
    }
}
