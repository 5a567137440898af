using System;
using System.Windows.Input;
using UtilitiesLib.Extensions;
using UtilitiesWindows;
using UserInterfaceLibrary.MVVMComponents;
using UserInterfaceLibrary.WindowServices;
using System.IO;
using System.Linq;
using System.Drawing.Imaging;
using System.Drawing;

namespace UserInterfaceLibrary.Reporting
{
    /// <summary>
    /// Holds the report logo: previews a chosen image and, on save, replaces the single file kept
    /// in the logo directory.
    /// </summary>
    public class ReportSettingsViewModel : ViewModel
    {
        public bool IsLogoLoaded => PreviewLogo is not null;
        private bool m_IsProcessingImage;
        private string? m_NewLogoFilePath;
        private Bitmap? m_PreviewLogo;
        private string m_LogoDirectoryPath;

        /// <summary>
        /// Preview image of the logo
        /// </summary>
        public Bitmap? PreviewLogo
        {
            get => m_PreviewLogo;
            // Every assignment, including the one in the constructor, marks the settings as
            // changed and raises OnPropertiesUpdated.
            private set
            {
                m_PreviewLogo = value;

                this.HasUnsavedChanges = true;

                this.notifyPropertyChanged(nameof(PreviewLogo));
                this.notifyPropertyChanged(nameof(CanSave));
                this.notifyPropertyChanged(nameof(IsLogoLoaded));

                this.OnPropertiesUpdated?.Invoke(this, EventArgs.Empty);
            }
        }


        public event EventHandler? OnPropertiesUpdated;

        /// <summary>
        /// Gets the command for the save item in the menu.
        /// </summary>
        public ICommand SaveCommand => new GenericCommand(() => this.Save());

        /// <summary>
        /// Gets the command for opening the logo change file dialog
        /// </summary>
        public ICommand LoadNewLogoCommand => new GenericCommand(() => this.ChangeLogo());

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logoDirectoryPath">Disk directory containing logo</param>
        public ReportSettingsViewModel(string logoDirectoryPath) : base(false)
        {
            this.m_LogoDirectoryPath = logoDirectoryPath;

            this.PreviewLogo = LoadLogo();
            // Cleared after loading so CanSave stays false until the user picks a new file.
            this.m_NewLogoFilePath = null;
        }

        /// <summary>
        /// Change the logo using a file dialog.
        /// </summary>
        private void ChangeLogo()
        {
            // Cleared first so a cancelled dialog leaves no path behind and the early return below
            // fires.
            this.m_NewLogoFilePath = null;

            var fileDialog = WindowsServiceFactory.CreateFileDialogService(WindowsServiceConfigFactory.CreateFileDialogConfig(true, true, false, "All Files (*.*)|*.*"), (path) =>
            {
                this.m_NewLogoFilePath = path;
            });

            fileDialog.ShowDialog();

            if (string.IsNullOrEmpty(this.m_NewLogoFilePath)) { return; }

            this.IsProcessingImage = true;

            var logo = LoadLogo(this.m_NewLogoFilePath);
            if (logo is null) { this.m_NewLogoFilePath = null; }
            this.PreviewLogo = logo;

            this.IsProcessingImage = false;
        }

        /// <summary>
        /// Returns null when the file is missing or cannot be decoded as an image.
        /// </summary>
        private Bitmap? LoadLogo(string logoFilePath)
        {
            if (!logoFilePath.DoesFileExist()) { return null; }

            try
            {
                var byteArray = File.ReadAllBytes(logoFilePath);
                // The image is decoded from a copy in memory, so the file on disk is not held
                // open.
                var stream = new MemoryStream(byteArray);
                var bitmap = Image.FromStream(stream);
                return (Bitmap)bitmap;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Loads whichever file Directory.GetFiles lists first; an empty directory makes First
        /// throw, which yields null.
        /// </summary>
        private Bitmap? LoadLogo()
        {
            if (!Directory.Exists(m_LogoDirectoryPath))
            {
                // The directory is created here, so Save can list and write into it later.
                var info = Directory.CreateDirectory(m_LogoDirectoryPath);
            }

            try
            {
                var filePath = Directory.GetFiles(m_LogoDirectoryPath).First();
                var byteArray = File.ReadAllBytes(filePath);
                var stream = new MemoryStream(byteArray);
                var bitmap = Image.FromStream(stream);

                return (Bitmap)bitmap;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gets if can save
        /// </summary>
        public bool CanSave
        {
            get
            {
                // Saving needs a newly chosen file that still exists on disk.
                if (this.m_NewLogoFilePath is null) { return false; }
                if (!this.m_NewLogoFilePath.DoesFileExist()) { return false; }

                return true;
            }
        }

        public bool IsProcessingImage
        {
            get => m_IsProcessingImage;
            set
            {
                m_IsProcessingImage = value;
                this.notifyPropertyChanged(nameof(this.IsProcessingImage));
            }
        }
        /// <summary>
        /// Check to see if any changes have been made to the settings.
        /// </summary>
        public bool HasUnsavedChanges { get; private set; }

        /// <summary>
        /// Save if there are unsaved changes and the configured settings are valid, and then notify edit finished.
        /// </summary>
        private void Save()
        {
            // The new logo is copied in first, then every other file in the logo directory is
            // deleted, so the directory holds one logo, which the parameterless LoadLogo picks up.
            if (this.HasUnsavedChanges && this.CanSave)
            {
                var tempPath = Path.Combine(m_LogoDirectoryPath, Path.GetRandomFileName());
                File.Copy(this.m_NewLogoFilePath, tempPath);

                // remove existing logo
                foreach (var filePath in Directory.GetFiles(m_LogoDirectoryPath))
                {
                    if (Path.GetFileName(filePath) == Path.GetFileName(tempPath)) { continue; }
                    File.Delete(filePath);
                }

                // save new logo
                File.Move(tempPath, Path.Combine(m_LogoDirectoryPath, Path.GetFileName(this.m_NewLogoFilePath)));

                // Reloading sets HasUnsavedChanges to true, so it is reset afterwards.
                this.PreviewLogo = this.LoadLogo();

                this.HasUnsavedChanges = false;
            }

            // Raised even when nothing was saved, so listeners can treat it as the end of editing.
            this.OnPropertiesUpdated?.Invoke(this, EventArgs.Empty);
        }
    }
}
