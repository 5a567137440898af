using DataModel;
using System;
using System.Windows;
using UserInterfaceLibrary.Dialog;
using UtilitiesLib.Extensions;

namespace UserInterfaceLibrary.WindowServices
{
	/// <summary>
	/// A window for setting the scan data folder.
	/// </summary>
	public class SetDataFolderWindow : IWindowDialogService
	{
		#region Fields
		/// <summary>
		/// The provider is written only after the user confirms with OK and gives a data folder
		/// that is not empty.
		/// </summary>
		private IDataProvider m_DataProvider;
        private Style m_WindowStyle;
        private bool m_ShowArchiveSettings;
        private bool m_Result;
		#endregion

		#region Properties
		public bool Result { get { return m_Result; } }
		#endregion

		#region Construction
		/// <summary>
		/// Initializes the service to be used to set the scan data folder.
		/// </summary>
		/// <param name="dataProvider">An <see cref="IDataProvider"/> object that this window will use to update the scan data folder.</param>
		/// /// <param name="windowStyle">The Style the created window should implement.</param>
		/// <param name="showArchiveSettings">Indicates if the archive settings should be shown. <para/>
		/// If TRUE the window will include controls set the archive location, maximum number of scans, and auto resume settings.<para/>
		/// If FALSE the window will only include controls for setting the scan data folder, and the window will be smaller in size.</param>
		internal SetDataFolderWindow(IDataProvider dataProvider, Style windowStyle, bool showArchiveSettings)
		{
			if(dataProvider == null)
			{
				throw new ArgumentNullException(nameof(dataProvider));
            }

			m_DataProvider = dataProvider;
			m_WindowStyle = windowStyle;
			m_ShowArchiveSettings = showArchiveSettings;
        }

        #endregion

        #region Methods
        public void ShowDialog()
		{
			var window = new SetDataFolderView();
            // Read before the window opens, so the archive view model starts from the current
            // auto-resume setting.
            var autoResumeActive = m_DataProvider.IsAutoResumeActive;

			window.Style = m_WindowStyle;

			if (m_ShowArchiveSettings)
            {
                window.DataContext = new SetDataFolderViewModel(m_DataProvider, autoResumeActive);
            }
			else
			{
				window.DataContext = new SetDataFolderViewModel(m_DataProvider);
			}

			SetDataFolderViewModel vm = (SetDataFolderViewModel)window.DataContext;
            m_Result = window.ShowDialog().GetValueOrDefault(); // window.DialogResult is a bool? so when it is not defined we need to default to false.

			// Cancel, or an empty data folder, leaves the provider untouched even though Result
			// may be true.
			if (m_Result && vm.ScanDataFolder.NotNullOrEmpty())
            {
                // Set the DataFolder property, the archive folder and maximum number of scans. 
                // We don't want to handle any exceptions here as this can easily be handled in whatever layer the DataProvider is being used.
                m_DataProvider.EnableArchivingSettings = vm.EnableArchivingSettings;
                m_DataProvider.DataFolder = vm.ScanDataFolder;

                // Values from the archive controls are applied only when those controls were
                // shown. int.Parse throws if MaxScans is not an integer, after DataFolder has
                // already been set.
                if(m_ShowArchiveSettings)
                {
                    m_DataProvider.MaxScans = int.Parse(vm.MaxScans);
				    m_DataProvider.ArchiveFolder = vm.ArchiveDataFolder;
				    m_DataProvider.IsAutoResumeActive = vm.AutoResumeEnabled;
                }
			}
		}
		#endregion
	}
}
