/*
 * View model for a dialog that edits the scan data folder, the archive folder, the archiving
 * switch, the maximum scan count and the auto-resume flag, seeded from an IDataProvider. Folder
 * and count properties carry validation attributes. Setting either folder re-validates the other,
 * because each folder's uniqueness rule lists the other folder alongside the project directory.
 * The browse commands open directory pickers that write back through the same setters. Saving is
 * offered only while CanSave holds, and cancelling clears the scan folder before closing with a
 * false dialog result.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using DataModel;
using System.Windows.Input;
using UserInterfaceLibrary.MVVMComponents;
using UserInterfaceLibrary.WindowServices;
using UtilitiesWindows;
using System.Windows;

namespace UserInterfaceLibrary.Dialog
{
    public class SetDataFolderViewModel : ValidationViewModel
    {
        #region CONSTANTS

        /// <summary>
        /// Upper bound of the Range rule on MaxScans.
        /// </summary>
        private const int s_MaximumAllowedScans = 100;

        private const string s_InvalidScanDataDirectoryMessage = "Scan data folder cannot be the same as the project folder.";

        private const string s_InvalidArchiveDirectoryMessage = "Archive folder cannot be the same as the scan data or project folders.";

        private const string s_RequiredErrorMessage = "This field is mandatory";

        private const string s_InvalidFolderNameErrorMessage = "The folder name contains invalid characters";

        private const string s_FolderDoesNotExistErrorMessage = "The folder entered does not exist";

        private const string s_BetweenZeroAnd100 = "Value must be between 0 - 100";

        private const string s_NonNumericErrorMessage = "This value must be numeric";

        #endregion CONSTANTS

        #region PRIVATE FIELDS

        /// <summary>
        /// Directory pickers built in the constructor. Each one hands the chosen path to its
        /// property setter, so picked folders are validated and notified like typed ones.
        /// </summary>
        IWindowDialogService m_FileBrowser;

        IWindowDialogService m_ArchiveBrowser;      

        private string m_ScanDataFolder;

        /// <summary>
        /// Set true by the two-argument constructor and false by the one-argument one.
        /// IsArchiveRequired and ShowArchiveSettings both read it.
        /// </summary>
        private bool m_ShowArchiveSettings;

        private string m_ArchiveDataFolder;

        /// <summary>
        /// Held as text, so the IsInt rule can flag non-numeric input before Range checks the
        /// number.
        /// </summary>
        private string m_MaxScans;

        private bool m_AutoResumeEnabled;

        private bool m_EnableArchivingSettings;

        // Properties

        #region VALIDATION PROPERTIES

        /// <summary>
        /// Properties to ensure that the users do not make the project or archive folders a parent or select the same folder for multiple values
        /// </summary>
        public IEnumerable<string> InvalidScanDataFolderPaths => new List<string>() { m_DataProvider.Project.ProjectDirectory, ArchiveDataFolder };
        /// <summary>
        /// The archive folder's uniqueness rule reads this by name. It is rebuilt on every read, so
        /// it always reflects the current scan folder and project directory.
        /// </summary>
        public IEnumerable<string> InvalidArchiveFolderPaths => new List<string>() { m_DataProvider.Project.ProjectDirectory, ScanDataFolder };

        #endregion VALIDATION PROPERTIES

        private readonly IDataProvider m_DataProvider;

        #region COMMANDS

        private readonly GenericCommand<Window> m_SaveAndCloseCommand;
        private readonly GenericCommand<Window> m_CloseCommand;
        private readonly GenericCommand m_BrowseForScanDataFolderCommand;
        private readonly GenericCommand m_BrowseForArchiveDataFolderCommand;
        #endregion COMMANDS

        #endregion PRIVATE FIELDS

        #region PUBLIC PROPERTIES

        public ICommand CloseWithoutSavingCommand
        {
            get
            {
                return m_CloseCommand;
            }
        }

        public ICommand SaveAndCloseCommand
        {
            get
            {
                return m_SaveAndCloseCommand;
            }
        }

        public ICommand BrowseForScanDataFolderCommand
        {
            get
            {
                return m_BrowseForScanDataFolderCommand;
            }
        }

        public ICommand BrowseForArchiveDataFolderCommand
        {
            get
            {
                return m_BrowseForArchiveDataFolderCommand;
            }
        }

        #region VALIDATION PROPERTIES

        [Required(ErrorMessage = s_RequiredErrorMessage)]
        [IsValidFolderName(ErrorMessage = s_InvalidFolderNameErrorMessage)]
        [DirectoryExists(ErrorMessage = s_FolderDoesNotExistErrorMessage)]
        [VerifyUniqueDirectory(nameof(InvalidScanDataFolderPaths), false, ErrorMessage = s_InvalidScanDataDirectoryMessage)]
        public string ScanDataFolder
        {
            get
            {
                return m_ScanDataFolder;
            }

            set
            {
                // Assigning an unchanged value does nothing, with no validation and no
                // notification. A new value also re-validates the archive folder, whose uniqueness
                // list contains this folder.
                if (m_ScanDataFolder != value)
                {
                    m_ScanDataFolder = value;
                    ValidateProperty(value, nameof(ScanDataFolder));

                    ValidateProperty(m_ArchiveDataFolder, nameof(ArchiveDataFolder));
                    notifyPropertyChanged(nameof(ScanDataFolder));
                    m_SaveAndCloseCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// The requirement depends on IsArchiveRequired, and the existence check also names that
        /// property.
        /// </summary>
        [ConditionalRequired(nameof(IsArchiveRequired), ErrorMessage = s_RequiredErrorMessage)]
        [IsValidFolderName(ErrorMessage = s_InvalidFolderNameErrorMessage)]
        [DirectoryExists(true, null, null, nameof(IsArchiveRequired), ErrorMessage = s_FolderDoesNotExistErrorMessage)]
        [VerifyUniqueDirectory(nameof(InvalidArchiveFolderPaths), false, ErrorMessage = s_InvalidArchiveDirectoryMessage)]
        public string ArchiveDataFolder
        {
            get
            {
                return m_ArchiveDataFolder;
            }
            set
            {
                // Unlike ScanDataFolder, every assignment re-validates and notifies, even when the
                // value is the same. The scan folder is re-validated because its uniqueness list
                // contains this folder.
                m_ArchiveDataFolder = value;
                ValidateProperty(value, nameof(ArchiveDataFolder));
                ValidateProperty(m_ScanDataFolder, nameof(ScanDataFolder));
                notifyPropertyChanged(nameof(ArchiveDataFolder));
                m_SaveAndCloseCommand.RaiseCanExecuteChanged();
            }
        }

        public bool EnableArchivingSettings
        {
            get
            {
                return m_EnableArchivingSettings;
            }
            set
            {
                // Toggling archiving changes IsArchiveRequired, which the conditional rules on
                // ArchiveDataFolder and MaxScans read.
                m_EnableArchivingSettings = value;
                // For good measure we now need to validate these properties as well
                ValidateProperty(m_ArchiveDataFolder, nameof(ArchiveDataFolder));
                ValidateProperty(m_MaxScans, nameof(MaxScans));

                // IsArchiveRequired is computed, so its change has to be announced explicitly.
                notifyPropertyChanged(nameof(IsArchiveRequired));
                notifyPropertyChanged(nameof(EnableArchivingSettings));
                m_SaveAndCloseCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Range converts the text to an int: "150" fails with the 0 - 100 message, and "abc" fails
        /// both IsInt and Range. Empty text passes Range and is left to ConditionalRequired.
        /// </summary>
        [ConditionalRequired(nameof(IsArchiveRequired), ErrorMessage = s_RequiredErrorMessage)]
        [IsInt(ErrorMessage = s_NonNumericErrorMessage)]
        [Range(0, s_MaximumAllowedScans, ErrorMessage = s_BetweenZeroAnd100)]
        public string MaxScans
        {
            get
            {
                return m_MaxScans;
            }
            set
            {
                m_MaxScans = value;
                ValidateProperty(value, nameof(MaxScans));
                notifyPropertyChanged(nameof(MaxScans));
                m_SaveAndCloseCommand.RaiseCanExecuteChanged();
            }
        }

        public bool AutoResumeEnabled
        {
            get
            {
                return m_AutoResumeEnabled;
            }
            set
            {
                // Not validated, and changing it does not re-query the save command.
                m_AutoResumeEnabled = value;
                notifyPropertyChanged(nameof(AutoResumeEnabled));
            }
        }

        /// <summary>
        /// True only when the archive section is shown and archiving is enabled.
        /// </summary>
        public bool IsArchiveRequired => m_ShowArchiveSettings && EnableArchivingSettings;

        #endregion VALIDATION PROPERTIES
        #endregion PUBLIC PROPERTIES

        #region CONSTRUCTORS

        public SetDataFolderViewModel(IDataProvider dataProvider, bool autoResumeEnabled) : base(false)
        {
            m_DataProvider = dataProvider; 

            m_SaveAndCloseCommand = new GenericCommand<Window>(
                                        win =>
                                        {
                                            SaveAndClose(win);
                                        },
                                        _ => CanSave());

            m_CloseCommand = new GenericCommand<Window>(
                             win =>
                             {
                                 Close(win);
                             }
                            );

            m_BrowseForScanDataFolderCommand = new GenericCommand( () => SelectScanDataPath() );

            m_BrowseForArchiveDataFolderCommand = new GenericCommand( () => SelectArchiveDataPath() );

            // Fields are seeded directly, bypassing the setters, so nothing is validated or
            // notified until the silent validation at the end.
            m_ShowArchiveSettings = true;
            m_ScanDataFolder = dataProvider.DataFolder;
            m_ArchiveDataFolder = dataProvider.ArchiveFolder;
            m_EnableArchivingSettings = dataProvider.EnableArchivingSettings;
            m_MaxScans = dataProvider.MaxScans.ToString();

            m_AutoResumeEnabled = autoResumeEnabled;

            // Each picker's callback assigns through the property setter rather than the field.
            m_FileBrowser = WindowsServiceFactory.CreateDirectoryDialogService(WindowsServiceConfigFactory.CreateDirectoryDialogConfig(true), pth => ScanDataFolder = pth); ;
            m_ArchiveBrowser = WindowsServiceFactory.CreateDirectoryDialogService(WindowsServiceConfigFactory.CreateDirectoryDialogConfig(true), pth => ArchiveDataFolder = pth); ;

            // One silent pass validates every seeded value, and the save command is then
            // re-queried against those results.
            ValidateModelSilently();
            m_SaveAndCloseCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Chains to the full constructor, which has already validated with the archive section
        /// shown. It then hides that section and validates again, which makes IsArchiveRequired
        /// false and relaxes the conditional archive rules. Auto-resume starts false.
        /// </summary>
        public SetDataFolderViewModel(IDataProvider dataProvider) : this(dataProvider, false)
        {
            m_ShowArchiveSettings = false;
            ValidateModelSilently();
            m_SaveAndCloseCommand.RaiseCanExecuteChanged();
        }

        #endregion CONSTRUCTORS

        #region PRIVATE METHODS
        private void SelectScanDataPath()
        {
            m_FileBrowser.ShowDialog();
        }

        private void SelectArchiveDataPath()
        {
            m_ArchiveBrowser.ShowDialog();
        }
       
        private void Close(Window window)
        {
            // Assigning through the setter validates and notifies, unless the folder is already
            // empty. A caller that reads ScanDataFolder after a cancel gets an empty string, while
            // the other values remain as loaded or edited.
            ScanDataFolder = ""; 

            if (window != null)
            {
                window.DialogResult = false;
                window.Close();
            }
        }

        private void SaveAndClose(Window window)
        {
            // Only the dialog result is set. All edited values stay on the view model for the
            // caller to read.
            if (window != null)
            {
                window.DialogResult = true;
                window.Close();
            }
        }
        #endregion PRIVATE METHODS

        #region VISIBILITY
        /// <summary>
        /// The archive section collapses when the view model was built with the one-argument
        /// constructor.
        /// </summary>
        public Visibility ShowArchiveSettings => m_ShowArchiveSettings ? Visibility.Visible : Visibility.Collapsed;
        #endregion VISIBILITY
    }
}
