using GarviTor.Tools.AdjustToControl.Common;
using static GarviTor.Tools.AdjustToControl.Common.A2CUtilities;
using GarviTor.Tools.AdjustToControl.Common.FileHandling;
using GarviTor.Utilities.FileHandling;
using GarviTor.Utilities.WPF.ViewModels;
using GarviTor.WPF.MVVMComponents;
using System;
using System.Collections.Generic;
using System.Windows;
using WinForms = System.Windows.Forms;

namespace GarviTor.Tools.A2CViewer.ViewModels
{
    /// <summary>
    /// The view-model for <see cref="Views.A2CViewerA2CConfigView"/>
    /// </summary>
    internal class A2CViewerA2CConfigViewModel : ViewModel
    {
        private const string s_AbortConfigButtonText = "Abort Configuration";
        private readonly InformationSettings m_SetInformationText;
        private readonly TwoButtonSettings m_ButtonSettings;
        private readonly Action m_OnValidSurveyFile;

        #region Properties
        private A2CMethod m_A2CMethod;
        /// <summary>
        /// Gets A2C method available
        /// </summary>
        public IEnumerable<string> A2CMethodOptions  { get; private set; } = Enum.GetNames(typeof(A2CMethod));
        /// <summary>
        /// Gets or sets the selected A2C method
        /// </summary>
        public string SelectedA2CMethod 
        {
            get { return m_A2CMethod.ToString(); }
            set
            {
                // Enum.Parse throws for null or for any text that is not an A2CMethod name, so
                // bound values should come from A2CMethodOptions.
                m_A2CMethod = (A2CMethod)Enum.Parse(typeof(A2CMethod), value);
                NotifyPropertyChanged(nameof(SelectedA2CMethod));
            }
        }

        public A2CMethod A2CMethod
        {
            get { return m_A2CMethod; }
        }


        private string m_SurveyFile;
        /// <summary>
        /// Gets or sets the survey file path
        /// </summary>
        public string SurveyFile
        {
            get { return m_SurveyFile; }
            set
            {
                m_SurveyFile = value;
                NotifyPropertyChanged(nameof(SurveyFile));
                // CanWriteSurveyFile is derived from the path, so its bindings must be notified as
                // well.
                NotifyPropertyChanged(nameof(CanWriteSurveyFile));
            }
        }
        /// <summary>
        /// Can the file path be selected
        /// </summary>
        public Visibility CanSelectSurveyFile { get; private set; } = Visibility.Hidden;
        /// <summary>
        /// Can the survey file be written (ie. valid output location selected)
        /// </summary>
        public bool CanWriteSurveyFile
        {
            get
            {
                var errorMessage = "";
                return FileUtilities.ValidateFilePath(m_SurveyFile, "A2C survey", ref errorMessage);
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Gets the command to select the survey file
        /// </summary>
        public System.Windows.Input.ICommand SelectSurveyFileCommand
        {
            get
            {
                return new Command(SelectSurveyFile);
            }
        }
        /// <summary>
        /// Dialogue box for selecting survey file destination
        /// </summary>
        private WinForms.SaveFileDialog m_SaveFileDialogue;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="launchDetails">Launch arguments</param>
        /// <param name="informationSettings">View model for information box</param>
        /// <param name="buttonSettings">View model for information buttons</param>
        /// <param name="onValidSurveyFile">Action to perform on selecting a valid survey file. Can be null.</param>
        /// <param name="onAbortConfigA2C">Action to perform on aborting A2C configuration</param>
        public A2CViewerA2CConfigViewModel(A2CLauncherFile launchDetails, InformationSettings informationSettings, TwoButtonSettings buttonSettings, Action onValidSurveyFile, Action onAbortConfigA2C)
        {
            m_SetInformationText = informationSettings;
            m_ButtonSettings = buttonSettings;
            m_OnValidSurveyFile = onValidSurveyFile;

            // The wording depends on whether a launch file was given.
            m_SetInformationText.InformationText = $"Ensure the options are as required and then select to {(launchDetails == null?"write the survey file":"accept and run A2C")}.{Environment.NewLine}To abort and return to the previous tab, click {s_AbortConfigButtonText}.";
            m_ButtonSettings.SetButton1(s_AbortConfigButtonText, onAbortConfigA2C);

            // With a launch file, the survey file goes beside the output file under the default
            // name, and no save dialogue is created. A null or root OutputFilePath gives a null
            // folder, and Path.Combine then throws.
            if (launchDetails != null)
            {
                SurveyFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(launchDetails.OutputFilePath), AdjustToControlProcessor.DefaultSurveyFileName);
                return;
            }

            CanSelectSurveyFile = Visibility.Visible;
            m_SaveFileDialogue = new WinForms.SaveFileDialog()
            {
                Filter = "Text Files (*.txt)|*.txt",
                OverwritePrompt = true,
                FileName = AdjustToControlProcessor.DefaultSurveyFileName
            };
        }

        /// <summary>
        /// Sets the survey file name based on where <paramref name="controlPointsFile"/> is
        /// </summary>
        /// <param name="controlPointsFile"></param>
        public void SetData(string controlPointsFile)
        {
            // The dialogue exists only when there is no launch file. Any failure to derive the
            // folder is ignored, and the dialogue's default folder is kept.
            if (m_SaveFileDialogue != null)
            {
                try
                {
                    m_SaveFileDialogue.InitialDirectory = System.IO.Path.GetDirectoryName(controlPointsFile);
                }
                catch
                {
                }
            }
            
            //default survey file
            var errorMessage = "";
            if (FileUtilities.ValidateFilePath(SurveyFile, "survey file", ref errorMessage))
            {
                m_OnValidSurveyFile?.Invoke();
            }
        }

        /// <summary>
        /// Opens save file dialogue to set survey file path
        /// </summary>
        private void SelectSurveyFile()
        {
            // Reachable only without a launch file, because the dialogue is null otherwise.
            // Cancelling leaves SurveyFile unchanged.
            if (m_SaveFileDialogue.ShowDialog() == WinForms.DialogResult.OK)
            {
                SurveyFile = m_SaveFileDialogue.FileName;
                m_OnValidSurveyFile?.Invoke();
            }
        }
    }
}
