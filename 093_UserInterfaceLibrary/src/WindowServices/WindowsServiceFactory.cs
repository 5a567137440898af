using DataModel;
using System.Windows;
using System;

namespace UserInterfaceLibrary.WindowServices
{
	public static class WindowsServiceFactory
	{
        /// <summary>
        /// The factory hides the concrete service types. Callers only get IWindowDialogService and
        /// must cast to read results such as Result or ObjectName.
        /// </summary>
        public static IWindowDialogService CreateFileDialogService(FileDialogConfig config, Action<string> path_action)
		{
			return new FilePathDialogService(config, path_action);
		}

		public static IWindowDialogService CreateDirectoryDialogService(DirectoryDialogConfig config, Action<string> path_action)
		{
			return new DirectoryDialogService(config, path_action);
		}

		/// <summary>
		/// Progress stays at 0 until the caller uses SetProgress, because IncrementProgressBar
		/// needs a step count.
		/// </summary>
		public static IWindowDialogService CreateProgressDialogService(string label) 
		{ 
			return new ProgressDialogService(label);
		}

		/// <summary>
		/// steps sets the increment to 100 / steps. With steps of 0 or less, IncrementProgressBar
		/// does nothing.
		/// </summary>
		public static IWindowDialogService CreateProgressDialogService(string label, int steps)
		{
			return new ProgressDialogService(label, steps);
		}

		/// <summary>
		/// Create a Dialog that is responsible for setting the data folder for where scan data should be saved.
		/// </summary>
		/// <param name="dataProvider">An <see cref="IDataProvider"/> object that this window will use to update the scan data folder.</param>
		/// <param name="windowStyle">The Style the created window should implement.</param>
		/// <param name="showArchiveSettings">Indicates if the archive settings should be shown. <para/>
		/// If TRUE the window will include controls set the archive location, maximum number of scans, and auto resume settings.<para/>
		/// If FALSE the window will only include controls for setting the scan data folder, and the window will be smaller in size.</param>
		/// <returns>An <see cref="SetDataFolderWindow"/> service managing a window for setting the scan data folder. 
		/// <para/>
		/// N.B. After the service has been shown and the user has closed the dialog by clicking "OK", the service's Result property should be checked, and the provided <see cref="IDataProvider"/>'s <see cref="IDataProvider.DataFolder"/> and <see cref="IDataProvider.ArchiveFolder"/> properties can then be used to get the folders set by the user.</returns>
		public static IWindowDialogService CreateSetScanDataFolderDialogService(IDataProvider dataProvider,
												Style windowStyle,
												bool showArchiveSettings = false)
		{
			// Fails here, before any window is built. The constructor repeats the same check for
			// direct callers.
			if (dataProvider == null)
			{
				throw new ArgumentNullException(nameof(dataProvider));
			}
			
			return new SetDataFolderWindow(dataProvider, windowStyle, showArchiveSettings);
		}

		public static IWindowDialogService CreateNameObjectDialogService(string title, string header, Style windowStyle, string originalName)
		{
			return new NameObjectDialog(title, header, windowStyle, originalName);
		}

		/// <summary>
		/// The callback is always invoked once when the dialog closes: with the selection on OK, or
		/// with null otherwise.
		/// </summary>
		public static IWindowDialogService CreateComboBoxDialogService(string header, string label, System.Collections.Generic.IEnumerable<string> options, bool includeUndefined, Action<string> callback)
		{
			return new ComboBoxDialogService(header, label, options, includeUndefined, callback);
		}

		public static IWindowDialogService CreateNameObjectWithCoordinateSystemDialogService(string title, string header, string originalName, System.Collections.Generic.IEnumerable<string> coordinateSystemOptions)
		{
			// The argument order differs from this method's own parameters.
			// coordinateSystemOptions comes before originalName in the constructor.
			return new NameObjectWithCoordinateSystemDialog(title, header, coordinateSystemOptions, originalName);
		}

		/// <summary>
		/// Read Result as a GlobalShiftResponses value, not a bool, after showing.
		/// </summary>
		public static IWindowDialogService CreateGlobalShiftDialogService(PointsLib.I3DCoordinate point, Style windowStyle)
		{
			return new SetGlobalShiftDialog(point, windowStyle);
		}

		/// <summary>
		/// Creates a yes/no dialog. This should only be called in the event that it is expected that
		/// the user will click on the "OK" button
		/// </summary>
		/// <returns></returns>
		[Obsolete("Avoid using if possible use the YesNoConfirmationDialogControl instead")]
		public static YesNoDialog CreateYesNoDialogService(string message, Style windowStyle, bool showYellowTriangle = false, string caption = "")
		{
			// Returns the concrete type so callers can read Result and subscribe to Closed without
			// casting.
			return new YesNoDialog(message, windowStyle, showYellowTriangle, caption);
		}

		public static IWindowDialogService CreateMessageDialogService(string message, Style windowStyle)
		{
			return new MessageDialogService(message, windowStyle);
		}

		public static IWindowDialogService CreateAboutScreenService(System.Drawing.Bitmap aboutImage,
            string version,
            DataModel.Licences.ILicenceLineItem[] licences,
			string eulaPath,
			Func<string, string> licenceNameLookup)
		{
			// Uses the localised English-only EULA notice as the link text.
			return new AboutScreenService(aboutImage, version, licences, eulaPath, Localisation.UIStrings.EULA_ENGLISH_ONLY, licenceNameLookup);
        }

        public static IWindowDialogService CreateAboutScreenService(System.Drawing.Bitmap aboutImage,
            string version,
            DataModel.Licences.ILicenceLineItem[] licences,
            string eulaPath,
            string eulaLinkText,
            Func<string, string> licenceNameLookup)
        {
            return new AboutScreenService(aboutImage, version, licences, eulaPath, eulaLinkText, licenceNameLookup);
        }

        /// <summary>
        /// The licences come before the version here, unlike the overloads above. The array's
        /// element type is what selects the perpetual-licence constructor.
        /// </summary>
        public static IWindowDialogService CreateAboutScreenService(System.Drawing.Bitmap aboutImage,
            DataModel.Licences.IPerpetualLicenceLineItem[] licences,
            string version,
            string eulaPath,
            string eulaLinkText,
            Func<string, string> licenceNameLookup)
        {
            return new AboutScreenService(aboutImage, version, licences, eulaPath, eulaLinkText, licenceNameLookup);
        }
    }
}
