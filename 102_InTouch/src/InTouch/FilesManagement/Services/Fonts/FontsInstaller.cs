/*
 * Installs one font face by copying its file from the local repository, located by the face hash,
 * into the system Fonts folder. The face is loaded into the session through gdi32 AddFontResource
 * and then registered under "fontName faceName" through IRegistryManager. A missing repository
 * file throws FileNotFoundException, and a failed copy logs an error and stops before loading or
 * registering.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Velnonor.Logging;
using InTouch.Conventions;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.FilesManagement.Services.FileSystem;
using InTouch.FilesManagement.Services.Registry;

namespace InTouch.FilesManagement.Services.Fonts
{
    internal class FontsInstaller : IFontsInstaller
    {
        private readonly IFileSystemController _fileSystemController;
        private readonly IRegistryManager _registryManager;
        private readonly ILogger _logger;

        [DllImport("gdi32.dll")]
        private static extern int AddFontResource(string lpszFilename);

        public FontsInstaller(IFileSystemController fileSystemController, IRegistryManager registryManager, ILogger logger)
        {
            _fileSystemController = fileSystemController;
            _registryManager = registryManager;
            _logger = logger;
        }

        public void Install(string fontName, Face face)
        {
            var path = InTouchEnvironment.FilePathAtRepository(face.Hash);
            if (!_fileSystemController.FileExists(path))
            {
                throw new FileNotFoundException("Font file not found at " + path, path);
            }

            var fileName = CreateFileName(fontName, face);
            // The destination name comes from CreateFileName, and the same name is what the
            // registry entry points to.
            var destinationPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), fileName);

            // An existing destination is neither overwritten nor reloaded, but is still registered
            // below.
            if (!_fileSystemController.FileExists(destinationPath))
            {
                // A failed copy is logged, and the font is then neither loaded nor registered.
                if (!_fileSystemController.CopyFile(path, destinationPath))
                {
                    _logger.Error($"Failed to copy {fontName} {face.Name} with version {face.Version} to system fonts folder");
                    return;
                }
                AddFontResource(destinationPath);

                _logger.Debug($"Copied {fontName} {face.Name} with version {face.Version} to system fonts folder");
            }

            _registryManager.RegisterFont($"{fontName} {face.Name}", fileName);

            _logger.Debug($"Installed font {fontName} {face.Name} {face.Version} with success");
        }

        /// <summary>
        /// For font "Roboto" with face Name "Bold", Version "2.1" and Extension "ttf" this gives
        /// "Roboto_Bold_2.1.ttf"; a blank version gives "Roboto_Bold.ttf".
        /// </summary>
        private string CreateFileName(string fontName, Face face) =>
            fontName +
            $"_{face.Name}{(string.IsNullOrWhiteSpace(face.Version) ? "" : "_" + face.Version)}" +
            $".{face.Extension}";
    }
}
