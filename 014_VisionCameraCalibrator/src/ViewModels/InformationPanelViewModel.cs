using System;
using System.IO;
using System.Windows;
using GarviTor.WPF.DragDrop;
using GarviTor.WPF.MVVMComponents;
using GarviTor.WPF.Dialogues;

using static GarviTor.WPF.Dialogues.ApplicationDialogueService;
using static GarviTor.WPF.Dialogues.DialogueServices;

namespace Vision.CameraCalibrator.ViewModels
{
    /// <summary>
    /// Shared settings for information and drop controls across views
    /// </summary>
    /// <remarks>
    /// Note that the left hand controls do not use this class - these controls share the DropInformation property
    /// </remarks>
    public class InformationSettings
    {
        #region Delegates and events
        /// <summary>
        /// Delegate called when information settings updated
        /// </summary>
        private Action m_InformationSettingsUpdated;
        #endregion Delegates and events

        #region Properties
        /// <summary>
        /// Gets and sets text for information control
        /// </summary>
        public string InformationText
        {
            // Read by Information on the panel view model, so a value set here reaches the view
            // only through the update action.
            get => m_InformationText;
            set
            {
                // Assigned before the action runs, so a handler that reads InformationText already
                // sees the new text; the action runs even when the value is unchanged.
                m_InformationText = value;
                // Call to notify the property has been updated
                m_InformationSettingsUpdated?.Invoke();
            }
        }

        /// <summary>
        /// Field for <see cref="InformationText"/>
        /// </summary>
        private string m_InformationText = "";
        #endregion Properties

        #region Constructor
        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="informationSettingsUpdated">Action to be called when the information settings are notified as being updated</param>
        public InformationSettings(Action informationSettingsUpdated) =>
            m_InformationSettingsUpdated = informationSettingsUpdated;
        #endregion Constructor
    }

    /// <summary>
    /// View model for information and drop controls
    /// </summary>
    /// <remarks>
    /// Note that the left hand controls do not use this class - they are loaded directly from the XAML file without datacontext binding
    /// </remarks>
    public class InformationPanelViewModel : ViewModel, IFileDragDropTarget
    {
        #region Fields
        /// <summary>
        /// The active information settings. This model applies the correct information during display.
        /// </summary>
        private InformationSettings m_ActiveInformationSettings;

        /// <summary>
        /// Flag to block drop files (because drag and drop is for input actors only).
        /// </summary>
        private bool m_BlockFileDrop;

        /// <summary>
        /// Title for any messages seen by the user.
        /// </summary>
        private const string s_DialogueTitle = "Vision Calibrator";

        /// <summary>
        /// Underlying <see cref="CheckFileDropped"/> Func.
        /// </summary>
        private Func<string, bool> m_CheckFileDropped;

        /// <summary>
        /// Underlying <see cref="LoadDroppedFile"/> Action.
        /// </summary>
        private Action<string> m_LoadDroppedFile;
        #endregion

        #region Properties
        /// <summary>
        /// The ActieInformationSettings that inform this panel
        /// </summary>
        public InformationSettings ActiveInformationSettings
        {
            // Information dereferences this value, so it must be set before the view binds to
            // Information.
            get => m_ActiveInformationSettings;
            set
            {
                m_ActiveInformationSettings = value;
                // A null property name raises change for every property, so Information,
                // DropInformation and DropInformationVisibility are all re-read when the settings
                // object is swapped.
                NotifyPropertyChanged(null);
            }
        }

        /// <summary>
        /// The active information text
        /// </summary>
        public string Information => ActiveInformationSettings.InformationText;

        /// <summary>
        /// The visibility of the drop information control, controlled externally (the property is programmer accessible)
        /// </summary>
        public Visibility DropInformationVisibility { get; set; }

        /// <summary>
        /// The drop information
        /// </summary>
        public string DropInformation { get; set; } = "Drop a Calibration Files List file or a Project file here to begin.";
        #endregion Properties

        #region Constructor
        /// <summary>
        /// Default constructor
        /// </summary>
        public InformationPanelViewModel()
        {
            // This constructor leaves both callbacks null and blocks drops, so OnFileDrop never
            // reaches the check callback on an instance built here.
            DropInformationVisibility = Visibility.Hidden;
            // Blocking here keeps a drop on this instance from reaching CheckDroppedFile with a
            // null check callback.
            m_BlockFileDrop = true;
        } 
        #endregion Constructor

        #region Constructor
        /// <summary>
        /// Main constructor, used when instantiating control
        /// </summary>
        /// <param name="checkDroppedFile">Sets <see cref="CheckFileDropped"/>.</param>
        /// <param name="loadDroppedFile">Sets <see cref="LoadDroppedFile"/>.</param>
        public InformationPanelViewModel(Func<string, bool> checkDroppedFile, Action<string> loadDroppedFile)
        {
            // Drops are left unblocked here, so checkDroppedFile must not be null or the first
            // single-file drop throws. DropInformationVisibility keeps its default, Visible.
            m_CheckFileDropped = checkDroppedFile;
            // May be null; the load call is null-conditional, so an accepted file then only hides
            // the drop controls.
            m_LoadDroppedFile = loadDroppedFile;
        } 
        #endregion Constructor

        #region On checked file dropped
        /// <summary>
        /// Check file dropped, called by listener or event handler with dropped file strings
        /// </summary>
        /// <param name="sender">not used</param>
        /// <param name="filePaths">The file strings for dropped items</param>
        public void OnFileDrop(object sender, string[] filePaths)
        {
            // Stays true once a file has been accepted, so each instance loads at most one dropped
            // file.
            if (m_BlockFileDrop)
                return;

            // If file is dropped do not drop a directory
            // This plugin has been written on the basis of 1 or 0 file or directory inputs
            if (filePaths.Length > 1)
            {
                // Several paths are refused outright rather than taking the first, so nothing is
                // loaded and the drop stays open.
                ApplicationDialogueService.AppDialogues.ShowInformationDialogue("Drag one file only.", s_DialogueTitle, MessageType.Warning);
                return;
            }

            // Get the file and check
            var draggedItemPath = filePaths[0];
            // An empty array passes the length check and throws when the first item is read.
            CheckDroppedFile(draggedItemPath);
        }
        #endregion On checked file dropped

        #region Check dropped file
        /// <summary>
        /// Check a dropped file
        /// </summary>
        /// <param name="droppedFilePath">The path of a dropped file.</param>
        private void CheckDroppedFile(string droppedFilePath)
        {
            // Apply checks and load dropped file if accepted
            if (m_CheckFileDropped.Invoke(droppedFilePath))
            {
                // Load the dropped file
                m_LoadDroppedFile?.Invoke(droppedFilePath);

                // Ensure drop controls not visible
                DropInformationVisibility = Visibility.Hidden;
                // DropInformationVisibility is an auto-property with no notification of its own,
                // so this call is what hides the control in the view.
                NotifyPropertyChanged(nameof(DropInformationVisibility));

                // Further drop files should be blocked
                m_BlockFileDrop = true;
            }
            else
                // File was not accepted, so go back and let the user try again
                ApplicationDialogueService.AppDialogues.ShowInformationDialogue("Invalid file dropped.", s_DialogueTitle, MessageType.Warning);
        } 
        #endregion Check dropped file
    }
}
