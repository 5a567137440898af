/*
 * Exposes the calibrator settings' default zoom level and profile width to a settings panel,
 * writing each change straight into the shared settings object and persisting it at once with
 * StoreOptions. Zoom levels travel as prefixed strings such as "x3", which the constructor builds
 * and the setter parses back.
 */
using GarviTor.WPF.MVVMComponents;
using System.Collections.Generic;
using System.Linq;
using WPFViewModel = GarviTor.WPF.MVVMComponents.ViewModel;
using CalibratorSettings = Vision.CameraCalibrator.Common.Settings.CalibratorSettings;

namespace Vision.CameraCalibrator.ViewModels
{
	/// <summary>
	/// View model and logic used for displaying settings panel.
	/// </summary>
	public class SettingsPanelViewModel : WPFViewModel
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SettingsPanelViewModel" /> class.
		/// </summary>
		/// <param name="calibratorSettings">The calibrator settings.</param>
		/// <param name="informationSettings">The information settings.</param>
		public SettingsPanelViewModel(CalibratorSettings calibratorSettings, InformationSettings informationSettings)
		{
			// Overwrites the shared information text each time this panel is constructed.
			informationSettings.InformationText = "Set the default zoom level for the zoomed images." + System.Environment.NewLine
				+ "This value will be automatically saved for future use.";

			m_CalibratorSettings = calibratorSettings;
			// Enumerable.Range takes a start and a count, so Range(1, 12) yields 1 through 12,
			// giving the options "x1" to "x12".
			ZoomLevelOptions = Enumerable.Range(s_MinimumZoomLevel, s_MaximumZoomLevel).Select(x => s_ZoomLevelPrefix + x.ToString());
		}

		#endregion Constructors

		#region Public members

		public IEnumerable<string> ZoomLevelOptions { get; private set; }

		public string SelectedZoomLevel
		{
			get
			{
				return s_ZoomLevelPrefix + m_CalibratorSettings.DefaultZoomLevel;
			}
			set
			{
				// Removes every "x" and parses what remains, so "x7" stores 7; text that is not an
				// integer makes int.Parse throw.
				m_CalibratorSettings.DefaultZoomLevel = int.Parse(value.Replace(s_ZoomLevelPrefix, ""));
				m_CalibratorSettings.StoreOptions();
			}
		}

		public float ProfileWidth
		{
			get
			{
				return m_CalibratorSettings.DefaultProfileWidth;
			}
			set
			{
				m_CalibratorSettings.DefaultProfileWidth = value;
				m_CalibratorSettings.StoreOptions();

				NotifyPropertyChanged(nameof(ProfileWidth));
			}
		}

		#endregion Public members

		#region Private members

		private const string s_ZoomLevelPrefix = "x";
		private const int s_MinimumZoomLevel = 1;
		private const int s_MaximumZoomLevel = 12;

		private CalibratorSettings m_CalibratorSettings;

		#endregion Private members
	}
}
