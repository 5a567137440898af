using System;

using GarviTor.WPF.MVVMComponents;

namespace Vision.CameraCalibrator.ViewModels
{
    /// <summary>
    /// Main tabbed panel shared VM
    /// </summary>
    public class MainTabbedSectionViewModel : GarviTor.WPF.MVVMComponents.ViewModel, IDisposable
    {
        #region IDisposable Support
        /// <summary>
        /// Detects redundant calls
        /// </summary>
        private bool m_DisposedValue = false;

        #endregion

        #region View Models
        /// <summary>
        /// The photo images tab viewmodel
        /// </summary>
        public PhotoImagesViewModel PhotoImagesVM { get; private set; }

        /// <summary>
        /// The 3D scan load tab viewmodel
        /// </summary>
        public ThreeDScanViewModel ThreeDScanVM { get; private set; }

        /// <summary>
        /// The lens scatter tab viewmodel
        /// </summary>
        public LensScatterViewModel LensScatterVM { get; private set; }

        /// <summary>
        /// Option settings viewmodel
        /// </summary>
        public SettingsPanelViewModel SettingsVM { get; private set; }
        #endregion View Models

        #region Field
        /// <summary>
        /// Action executed on tab change
        /// </summary>
        private readonly Action<int> m_OnTabChanged;

        /// <summary>
        /// Underlying <see cref="SelectedTabIndex"/> field
        /// </summary>
        private int m_SelectedTabIndex;
        #endregion Field

        #region Commands
        /// <summary>
        /// Gets the command which informs the image tab is focused, to update hot key logic
        /// </summary>
        public Command<EventArgs> ImageTabFocused
            => new Command<EventArgs>(PhotoImagesVM.Focused);
        #endregion Commands

        #region Properties
        /// <summary>
        /// Gets and sets the selected tab index
        /// </summary>
        public int SelectedTabIndex
        {
            // Only a changed index runs the tab action and raises notification, so setting the
            // current tab again does nothing.
            get => m_SelectedTabIndex;
            set
            {
                if (value != m_SelectedTabIndex)
                {
                    // Stored before the action runs, so a callback that reads SelectedTabIndex
                    // sees the new tab.
                    m_SelectedTabIndex = value;

                    // Evaluate the tab change action
                    m_OnTabChanged?.Invoke(m_SelectedTabIndex);

                    // Raised after the tab action, so a throwing callback leaves the stored index
                    // changed but unannounced to the view.
                    NotifyPropertyChanged(nameof(SelectedTabIndex));
                }
            }
        }
        #endregion properties

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public MainTabbedSectionViewModel(PhotoImagesViewModel photoImagesVM, ThreeDScanViewModel threeDScanVM, 
            LensScatterViewModel lensScatterVM, SettingsPanelViewModel settingsVM, Action<int> onTabChanged)
        {
            // The four child view models come from the caller and are not disposed here; Dispose
            // only sets the flag.
            PhotoImagesVM = photoImagesVM;
            ThreeDScanVM = threeDScanVM;
            LensScatterVM = lensScatterVM;
            SettingsVM = settingsVM;
            m_OnTabChanged = onTabChanged;
        }
        #endregion Constructor

        #region IDisposable Support
        /// <summary>
        /// Implementation of IDisposable idiom 
        /// </summary>
        /// <param name="disposing">Disposing flag</param>
        protected virtual void Dispose(bool disposing)
        {
            // Guards against repeat calls; apart from setting the flag there is nothing to
            // release, so Dispose has no side effect on the child view models.
            if (!m_DisposedValue)
            {
                m_DisposedValue = true;
            }
        }
        #endregion IDisposable Support

        #region IDisposable Implementation
        /// <summary>
        /// Dispose partner to above idiom
        /// </summary>
        public void Dispose()
        {
            // Dispose of our managed and unmanaged resources
            Dispose(true);

            // Surpress garbage collection of this object because it has already been disposed
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable Implementation
    }
}
