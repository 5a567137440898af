/*
 * Drives a photo point-picking screen for boresight calibration. LoadPoseAndCalFilesAndImages
 * builds a BoresightCalibrator from a pose file and a calibration file, then keeps only the
 * folder's bitmaps that the calibrator knows. Those files fill SelectedPointsList, with one
 * SelectedImagePoint per image. The user first chooses a master image and a point on it, then
 * clicks the same feature in the other images. Which of these modes is active depends on
 * m_PickingPoints and m_AwaitingEditMode, and the SelectedPointsSelectedIndex setter routes each
 * row change accordingly. Buttons and help text are pushed into the shared TwoButtonSettings and
 * InformationSettings, and AcceptPoints writes clones of the picks back into the current
 * XYZPointDataSet before raising the caller's callbacks.
 */
using GarviTor.Connect.Viewer;
using GarviTor.Utilities.FileHandling;
using GarviTor.Utilities.WPF.Behaviors;
using GarviTor.Utilities.WPF.ViewModels;
using GarviTor.Vision.BoresightCalibration;
using GarviTor.Vision.PhotoViewing.Controls;
using GarviTor.WPF.Dialogues;
using GarviTor.WPF.MVVMComponents;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UtilitiesLib.Extensions;
using Vision.CameraCalibrator.Common;
using GarviTor.Utilities.Collections;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Threading;
using Vision.CameraCalibrator.Common.Settings;
using DialogueServices = GarviTor.WPF.Dialogues.DialogueServices;
using ApplicationDialogueService = GarviTor.WPF.Dialogues.ApplicationDialogueService;
using Image = System.Windows.Controls.Image;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Bitmap = System.Drawing.Bitmap;

namespace Vision.CameraCalibrator.ViewModels
{
	/// <summary>
	/// Has three modes: master selection (neither mode flag set), picking (m_PickingPoints), and
	/// awaiting edit of an already accepted set (m_AwaitingEditMode), where images are shown
	/// without live crosshairs.
	/// </summary>
	public class PhotoImagesViewModel : ViewModel
	{
		private const string s_DialogueTitle = "Photo Viewer";
		private const string s_StartXYZ = "Start Picking";
		private const string s_Accept = "Accept";
		private const string s_Reject = "Reject";
		private const string s_EditPoints = "Edit Points";
		/// <summary>
		/// LoadNewFolder refuses a folder with fewer matching images than this.
		/// </summary>
		private const int s_MinimumNumberOfImages = 5;
		/// <summary>
		/// SelectPointAndIncrement waits this long after a first pick on an image before moving the
		/// selection to the next row.
		/// </summary>
		private const int s_DelayBeforeNextImageMS = 300;
		private const string s_MasterImageTitleStart = "Master Image";
		private const string s_ZoomedMasterImageTitleStart = "Master Image Detail";
		private const string s_CurrentImageTitleStart = "Current Image";
		/// <summary>
		/// Shown by DisplayMasterImage whenever master selection mode is entered or refreshed.
		/// </summary>
		private static readonly string s_MasterImageSelectionInformation = $"Select a master image by clicking on the image name in the Image List.{Environment.NewLine}" +
		                                                                   $"The up and down arrow keys can be used to navigate the Image List.{Environment.NewLine}" +
		                                                                   $"Click on a point in the Master Image to select and zoom.{Environment.NewLine}" +
		                                                                   $"Point selection can be adjusted in the Master Image Detail Pane.";

		private static readonly string s_EditOrNewPointHelp = "Select the 'Edit Points' button to edit points in this data set or start a new data set.";

		/// <summary>
		/// Written by SetStartPickingButton, replacing any earlier help text.
		/// </summary>
		private static readonly string s_PrePickingHelp = $"When you are happy with the Master Image selection, click the 'Start Picking' button to accept and start picking points in the other images." +
		                                                  Environment.NewLine;

		/// <summary>
		/// Written by StartPicking once the picking mode begins.
		/// </summary>
		private static readonly string s_PointPickingHelp = $"Click on a point in the Current Image Pane to select it.{Environment.NewLine}" +
		                                                    $"Select the '{s_Accept}' or '{s_Reject}' button when complete.{Environment.NewLine}" +
		                                                    $"Skip an image using the down arrow.{Environment.NewLine}" +
		                                                    $"Manually navigate the Image List using the up/down arrow keys or by clicking on the image name.{Environment.NewLine}" +
		                                                    $"To edit XY values, select the image in the Image List and pick a new point.{Environment.NewLine}" +
		                                                    $"To remove XY values, select an image in the Image List and press the delete key.";

		private readonly CalibratorSettings m_CalibratorSettings;
		/// <summary>
		/// Shared help-text holder owned by the caller; methods here both overwrite and append to
		/// its InformationText.
		/// </summary>
		private readonly InformationSettings m_SetInformationText;
		private readonly Action m_OnSelectedPointsChanged;
		private readonly Action<bool> m_OnPickingPointsChanged;
		private DialogueServices m_Dialogues = ApplicationDialogueService.AppDialogues;
		/// <summary>
		/// Set by SetDataSetToLoadOnLoaded and consumed by the next call to Focused, which then
		/// runs ChangeDataSet once.
		/// </summary>
		private bool m_LoadDataOnControlLoaded;
		
		private List<string> m_ImageFiles;
		private BoresightCalibrator m_Calibrator;
		private TwoButtonSettings m_ButtonSettings;
		private ImageSource m_MasterImageSource;
		/// <summary>
		/// Last point picked anywhere; ShowImageAtIndex centres an image that has no pick of its
		/// own on it, so consecutive images open around the same region.
		/// </summary>
		private Point m_LatestTarget;
		private bool m_PickingPoints;
		/// <summary>
		/// True only while ChangeDataSet runs ResetSelectedPoints; while it is set, the index
		/// setter does not redisplay the master image.
		/// </summary>
		private bool m_InitialisingPointSet;
		private bool m_AwaitingEditMode;
		private bool m_PointsTableEnabled = true;
		private bool m_PointsTableFocused = true;
		/// <summary>
		/// Row of the master image once picking has started, and -1 before that; the Delete key
		/// handler uses it to tell a master deletion from an ordinary one.
		/// </summary>
		private int m_MasterImageIndex = -1;
		private XYZPointDataSet m_CurrentDataSet;
		/// <summary>
		/// Snapshot of the last accepted points. Null means the set has none yet, which selects the
		/// "Points" rather than "Changes" wording and makes RejectPoints rebuild an empty list
		/// instead of restoring this one.
		/// </summary>
		private ObservableCollection<SelectedImagePoint> m_UneditedPoints;
		private string m_UneditedMasterImageFilePath;
		private Point? m_UneditedMasterImageSelectedPoint;
		/// <summary>
		/// Calibration help line last appended to the information text, kept so it can be removed
		/// or re-appended after the text is rewritten.
		/// </summary>
		private string m_CalbrationButtonHelp;
		private SizeableImage m_MasterImage;
		private SizeableImage m_ZoomedMasterImage;
		private SizeableImage m_ZoomedCurrentImage;
		private string m_MasterImageTitle;
		private string m_ZoomedMasterImageTitle;
		private string m_CurrentImageTitle;
		private ObservableCollection<string> m_ImageList;
		private ObservableCollection<SelectedImagePoint> m_SelectedPointsList;
		public ObservableCollection<string> InfoText { get; private set; } = new ();
		private bool m_MasterImageEnabled;
		private bool m_ZoomedMasterImageEnabled;
		/// <summary>
		/// Starts below zero; the setter only acts on values of 0 or more.
		/// </summary>
		private int m_SelectedPointsSelectedIndex = -2;
		private string m_CurrentImageFilePath;

		/// <summary>
		/// onSelectedPointsChanged is raised after points are accepted; onPickingPointsChanged
		/// receives true when picking starts and false on accept or reject. InitialiseAll runs
		/// before any images are loaded, so the points list starts empty.
		/// </summary>
		public PhotoImagesViewModel(CalibratorSettings calibratorSettings,
		                            InformationSettings informationSettings,
		                            TwoButtonSettings buttonSettings,
		                            Action onSelectedPointsChanged,
		                            Action<bool> onPickingPointsChanged)
		{
			m_CalibratorSettings = calibratorSettings;
			m_SetInformationText = informationSettings;
			m_ButtonSettings = buttonSettings;
			m_OnSelectedPointsChanged = onSelectedPointsChanged;
			m_OnPickingPointsChanged = onPickingPointsChanged;
			InitialiseAll();
		}
		
		/// <summary>
		/// Releases the GDI bitmap handle that CreateImageSourceFromBitmap obtains from
		/// Bitmap.GetHbitmap.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hObject);

		/// <summary>
		/// Only swaps the data set reference; no pane, list or button is refreshed.
		/// </summary>
		public void SetDataSet(XYZPointDataSet currentDataSet)
		{
			m_CurrentDataSet = currentDataSet;
		}

		/// <summary>
		/// Fills the list with clones so edits in the grid do not touch the data set's own points,
		/// and defers the full ChangeDataSet until Focused runs.
		/// </summary>
		public void SetDataSetToLoadOnLoaded(XYZPointDataSet currentDataSet)
		{
			m_CurrentDataSet = currentDataSet;
			SelectedPointsList = new ObservableCollection<SelectedImagePoint>();
			foreach (var selectedImagePoint in currentDataSet.ImagePoints)
			{
				SelectedPointsList.Add(selectedImagePoint.Clone());
			}
			m_LoadDataOnControlLoaded = true;
		}

		public SizeableImage MasterImage
		{
			get => m_MasterImage;
			private set
			{
				m_MasterImage = value;
				NotifyPropertyChanged(nameof(MasterImage));
			}
		}

		/// <summary>
		/// Replaced with a fresh empty SizeableImage wherever the zoomed master view has to be
		/// cleared.
		/// </summary>
		public SizeableImage ZoomedMasterImage
		{
			get => m_ZoomedMasterImage;
			private set
			{
				m_ZoomedMasterImage = value;
				NotifyPropertyChanged(nameof(ZoomedMasterImage));
			}
		}

		public SizeableImage ZoomedCurrentImage
		{
			get => m_ZoomedCurrentImage;
			private set
			{
				m_ZoomedCurrentImage = value;
				NotifyPropertyChanged(nameof(ZoomedCurrentImage));
			}
		}

		public string MasterImageTitle
		{
			get => m_MasterImageTitle;
			set
			{
				m_MasterImageTitle = value;
				NotifyPropertyChanged(nameof(MasterImageTitle));
			}
		}

		public string ZoomedMasterImageTitle
		{
			get => m_ZoomedMasterImageTitle;
			set
			{
				m_ZoomedMasterImageTitle = value;
				NotifyPropertyChanged(nameof(ZoomedMasterImageTitle));
			}
		}

		public string CurrentImageTitle
		{
			get => m_CurrentImageTitle;
			set
			{
				m_CurrentImageTitle = value;
				NotifyPropertyChanged(nameof(CurrentImageTitle));
			}
		}

		/// <summary>
		/// Each read builds a new Command around the same handler; this one records a pick in the
		/// current-image pane.
		/// </summary>
		public Command<MouseButtonEventArgs> SelectPointCommand
			=> new(SelectPointAndIncrement);

		public Command<MouseButtonEventArgs> MasterImageSelectPointCommand =>
			new (MasterImageSelectPoint);
		
		public Command<MouseButtonEventArgs> ZoomedMasterSelectPointCommand =>
			new (ZoomedMasterSelectPoint);
		
		/// <summary>
		/// Routes grid key events to the handler for the Delete, Up and Down keys.
		/// </summary>
		public Command<KeyEventArgs> GridPreviewKeyUpCommand =>
			new (SelectedPointListPreviewKeyDown);

		public ObservableCollection<string> ImageList
		{
			get => m_ImageList;
			private set
			{
				m_ImageList = value;
				NotifyPropertyChanged(nameof(ImageList));
			}
		}

		/// <summary>
		/// Rows are replaced with new or cloned items rather than changed in place, and each
		/// replacement raises the collection's Replace notification for the bound grid.
		/// </summary>
		public ObservableCollection<SelectedImagePoint> SelectedPointsList
		{
			get => m_SelectedPointsList;
			private set
			{
				m_SelectedPointsList = value;
				NotifyPropertyChanged(nameof(SelectedPointsList));
			}
			
		}

		public bool MasterImageEnabled
		{
			get => m_MasterImageEnabled;
			private set
			{
				m_MasterImageEnabled = value;
				NotifyPropertyChanged(nameof(MasterImageEnabled));
			}
		}

		public bool ZoomedMasterImageEnabled
		{
			get => m_ZoomedMasterImageEnabled;
			private set
			{
				m_ZoomedMasterImageEnabled = value;
				NotifyPropertyChanged(nameof(ZoomedMasterImageEnabled));
			}
		}

		/// <summary>
		/// Also gates the mouse pick handler and the key handler, which both return early while
		/// this is false.
		/// </summary>
		public bool PointsTableEnabled
		{
			get => m_PointsTableEnabled;
			set
			{
				m_PointsTableEnabled = value;
				NotifyPropertyChanged(nameof(PointsTableEnabled));
			}
		}

		public bool PointsTableFocused
		{
			get => m_PointsTableFocused;
			set
			{
				m_PointsTableFocused = value;
				NotifyPropertyChanged(nameof(PointsTableFocused));
			}
		}

		/// <summary>
		/// The calibrator must exist before the folder is read, because LoadNewFolder filters
		/// images by m_Calibrator.ImageFileNames; a calibrator failure leaves the loaded images
		/// unchanged.
		/// </summary>
		public void LoadPoseAndCalFilesAndImages(string folderPath, string poseFilePath, string calFilePath)
		{
			if (!LoadPoseAndCalFile(poseFilePath, calFilePath))
			{
				return;
			}

			LoadNewFolder(folderPath);
		}

		/// <summary>
		/// Central dispatch for row changes. In picking or awaiting-edit mode the row's image is
		/// loaded into the current-image pane. In master selection mode the chosen row becomes the
		/// master image. For example, clicking row 3 before Start Picking makes row 3's file the
		/// master and clears the zoomed master view.
		/// </summary>
		public int SelectedPointsSelectedIndex
		{
			get => m_SelectedPointsSelectedIndex;
			set
			{
				m_SelectedPointsSelectedIndex = value;
				NotifyPropertyChanged(nameof(SelectedPointsSelectedIndex));
				
				if (m_SelectedPointsSelectedIndex >= 0)
				{
					if (m_PickingPoints || m_AwaitingEditMode)
					{
						ShowImageAtIndex(m_SelectedPointsSelectedIndex);
					}
					else
					{
						if (!SelectedPointsList.IsNullOrEmpty() && (m_CurrentDataSet != null))
						{
							m_CurrentDataSet.MasterImageFilePath = SelectedPointsList[SelectedPointsSelectedIndex].FilePath;
							if (!m_InitialisingPointSet)
							{
								// The previous zoomed view belonged to the old master, so it is
								// cleared before the new master is drawn.
								ZoomedMasterImage = new SizeableImage(false);
								DisplayMasterImage();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A data set with no image points is treated as new and editable: it defaults its master
		/// to the first image and enters master selection mode. Otherwise its points are cloned
		/// into m_UneditedPoints, each bound to the current calibrator, and the view waits in edit
		/// mode. This assumes images are already loaded, since it indexes m_ImageFiles[0].
		/// </summary>
		public void ChangeDataSet(XYZPointDataSet dataSet)
		{
			m_CurrentDataSet = dataSet;
			m_AwaitingEditMode = false;
			var setNowEditable = dataSet.ImagePoints.IsNullOrEmpty();
			if (setNowEditable)
			{
				m_UneditedPoints = null;
				if (string.IsNullOrEmpty(dataSet.MasterImageFilePath))
				{
					dataSet.MasterImageFilePath = m_ImageFiles[0];
				}
				if (dataSet.MasterImageSelectedPoint == null)
				{
					InitialisePicked();
				}
				else
				{
					ZoomedCurrentImage = new SizeableImage(false);
					CurrentImageTitle = s_CurrentImageTitleStart;
					MasterImageEnabled = true;
					ZoomedMasterImageEnabled = true;
				}
			}
			else
			{
				m_UneditedPoints = new ObservableCollection<SelectedImagePoint>();
				foreach (var selectedImagePoint in dataSet.ImagePoints)
				{
					var point = selectedImagePoint.Clone();
					point.Calibrator = m_Calibrator;
					m_UneditedPoints.Add(point);
				}
			}

			// These originals are what ResetSelectedPoints restores on reject.
			m_UneditedMasterImageFilePath = m_CurrentDataSet.MasterImageFilePath;
			m_UneditedMasterImageSelectedPoint = m_CurrentDataSet.MasterImageSelectedPoint;

			m_InitialisingPointSet = true;
			ResetSelectedPoints();
			m_InitialisingPointSet = false;

			// FindIndex gives -1 when the master file is not in the list, and the setter ignores
			// negative values.
			SelectedPointsSelectedIndex = SelectedPointsList.ToList().FindIndex(x => x.FilePath == dataSet.MasterImageFilePath);

			if (!string.IsNullOrEmpty(m_CurrentDataSet.MasterImageFilePath))
			{
				if (dataSet.MasterImageSelectedPoint != null)
				{
					// Restores the full-view crosshair and the zoomed view for a master point
					// chosen earlier.
					MasterImage.AddCrossHairs(dataSet.MasterImageSelectedPoint.Value);
					DisplaySelectedMasterPoint(dataSet.MasterImageSelectedPoint.Value);
				}
			}

			// For a new set, Start Picking is offered only when both a master point and the scan
			// point are set; with no master point, the table is enabled so a master row can be
			// chosen.
			if (setNowEditable)
			{
				ClearAllButtons();
				if (m_CurrentDataSet.MasterImageSelectedPoint != null)
				{
					if (m_CurrentDataSet.ScanPoint.HasBeenSet)
					{
						SetStartPickingButton();
					}
				}
				else
				{
					PointsTableEnabled = true;
					PointsTableFocused = true;
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(m_CurrentDataSet.MasterImageFilePath))
				{
					if (dataSet.MasterImageSelectedPoint != null)
					{
						AwaitEditingMode();
						// Selects the first non-master row that already has a distance, so the
						// edit view opens on a picked image instead of the master.
						var nextPoint = SelectedPointsList.FirstOrDefault(x => x.Distance.HasValue && (x.FilePath != dataSet.MasterImageFilePath));
						if (nextPoint != null)
						{
							SelectedPointsSelectedIndex = SelectedPointsList.IndexOf(nextPoint);
						}
					}
				}
			}
		}

		/// <summary>
		/// Called once the scan point is set. It recomputes the master row's distance on a clone,
		/// puts the clone back in place, and then offers Start Picking. The master file must be in
		/// the list, because the FirstOrDefault result is cloned directly.
		/// </summary>
		public void XYZNowSet(XYZPointDataSet currentDataSet)
		{
			m_CurrentDataSet = currentDataSet;
			ClearAllButtons();
			if (m_CurrentDataSet.MasterImageSelectedPoint != null)
			{
				var masterPoint = SelectedPointsList.FirstOrDefault(x => x.FilePath== m_CurrentDataSet.MasterImageFilePath);
				var masterPointClone = masterPoint.Clone();
				masterPointClone.SetDistance(m_CurrentDataSet.ScanPoint);
				var indexInList = SelectedPointsList.IndexOf(masterPoint);
				SelectedPointsList[indexInList] = masterPointClone;
				SetStartPickingButton();
			}
		}

		/// <summary>
		/// Recomputes every row's distance against the data set's current scan point, replacing
		/// each row with an updated clone.
		/// </summary>
		public void XYZChanged()
		{
			if (SelectedPointsList != null)
			{
				for (int i = 0; i < SelectedPointsList.Count; i++)
				{
					var selectedImage = SelectedPointsList[i].Clone();
					selectedImage.SetDistance(m_CurrentDataSet.ScanPoint);
					SelectedPointsList[i] = selectedImage;
					SelectedPointsList[i].SetDistance(m_CurrentDataSet.ScanPoint);
				}
			}
		}

		public void DisableMasterImages()
		{
			MasterImageEnabled = false;
			ZoomedMasterImageEnabled = false;
			PointsTableFocused = true;
		}

		/// <summary>
		/// Removes the previously appended line before appending the new one, so only one
		/// calibration line remains. For example, setting "A" and then "B" leaves the text ending
		/// in a newline followed by "B".
		/// </summary>
		public void SetCalibrationMessage(string calbrationButtonHelp)
		{
			ClearCalibrationMessage(m_CalbrationButtonHelp);
			m_SetInformationText.InformationText += Environment.NewLine + calbrationButtonHelp;
			m_CalbrationButtonHelp = calbrationButtonHelp;
		}

		/// <summary>
		/// Removes every occurrence of a newline followed by the given text, then forgets the
		/// remembered line whether or not anything was removed.
		/// </summary>
		public void ClearCalibrationMessage(string calbrationButtonHelp)
		{
			if (!string.IsNullOrEmpty(calbrationButtonHelp))
			{
				m_SetInformationText.InformationText = m_SetInformationText.InformationText.Replace(Environment.NewLine + calbrationButtonHelp, "");
			}
			m_CalbrationButtonHelp = "";
		}

		public void UpdateCalibrator(BoresightCalibrator calilbrator)
		{
			m_Calibrator = calilbrator;
		}

		/// <summary>
		/// Runs the deferred ChangeDataSet only once for each call to SetDataSetToLoadOnLoaded.
		/// </summary>
		public void Focused(EventArgs e)
		{
			if (m_LoadDataOnControlLoaded)
			{
				m_LoadDataOnControlLoaded = false;
				ChangeDataSet(m_CurrentDataSet);
			}
		}

		/// <summary>
		/// Works in two stages: reading rph from the calibration file, then initialising the
		/// calibrator built from the pose file. Either failure shows an alert with the reason and
		/// returns false. If the second stage fails, m_Calibrator has already been replaced.
		/// </summary>
		private bool LoadPoseAndCalFile(string poseFilePath, string calFilePath)
		{
			if (!BoresightCalibrator.GetCameraCalRPH(calFilePath, out ConnectImagePoseFile.ImagePose rph, out string reason))
			{
				m_Dialogues.ShowInformationDialogue("Cannot initialise calibrator: " + reason + ".",
				                                    s_DialogueTitle, DialogueServices.MessageType.Alert);
				return false;
			}

			m_Calibrator = new BoresightCalibrator(poseFilePath);
			if (!m_Calibrator.InitialiseForIndividualDistanceCalculations(rph, out reason))
			{
				m_Dialogues.ShowInformationDialogue("Cannot initialise calibrator: " + reason + ".",
				                                    s_DialogueTitle, DialogueServices.MessageType.Alert);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Once ResetPhotoSet agrees, earlier photos are already cleared. For example, a folder
		/// with 8 bitmaps of which only 4 are named in the pose file fails the minimum of 5 and
		/// leaves the list empty.
		/// </summary>
		private void LoadNewFolder(string folderPath)
		{
			if (!ResetPhotoSet())
			{
				return;
			}

			var imageFiles = BitmapFileUtilities.BitmapFilesInFolder(folderPath);
			if (imageFiles.IsNullOrEmpty())
			{
				m_Dialogues.ShowInformationDialogue("No images in folder.",
				                                    s_DialogueTitle, DialogueServices.MessageType.Alert);
				return;
			}

			var loadedImageFiles = imageFiles.Where(x => m_Calibrator.ImageFileNames.Contains(Path.GetFileNameWithoutExtension(x))).ToList();
			if (loadedImageFiles.Count < s_MinimumNumberOfImages)
			{
				m_Dialogues.ShowInformationDialogue($"A minimum of {s_MinimumNumberOfImages} images is required.",
				                                    s_DialogueTitle, DialogueServices.MessageType.Alert);
				return;
			}

			m_ImageFiles = loadedImageFiles;
			SelectedPointsList = loadedImageFiles.Select(x => new SelectedImagePoint(x, m_Calibrator)).ToObservableCollection();
			// Row 0 is selected so the index setter can make it the master, provided a data set is
			// present.
			SelectedPointsSelectedIndex = 0;
		}

		/// <summary>
		/// Disables the table, offers Edit Points, which reuses StartPicking, and rewrites the help
		/// text while keeping any calibration line.
		/// </summary>
		private void AwaitEditingMode()
		{
			m_AwaitingEditMode = true;
			ZoomedCurrentImage.StopCrossHairs();
			ClearAllButtons();
			SetEditDataSetButton();
			PointsTableEnabled = false;
			m_SetInformationText.InformationText = s_EditOrNewPointHelp;
			if (!string.IsNullOrEmpty(m_CalbrationButtonHelp))
			{
				m_SetInformationText.InformationText += Environment.NewLine + m_CalbrationButtonHelp;
			}
		}

		/// <summary>
		/// Clears the master image and, through InitialisePicked, both zoomed panes. The points
		/// list is then rebuilt from whatever images or snapshot are currently held.
		/// </summary>
		private void InitialiseAll()
		{
			MasterImage = new SizeableImage(false);
			MasterImageTitle = s_MasterImageTitleStart;
			ImageList = new ObservableCollection<string>();
			m_MasterImageSource = null;
			InitialisePicked();
			ResetSelectedPoints();
			ClearAllButtons();
		}

		private void InitialisePicked()
		{
			ZoomedMasterImage = new SizeableImage(false);
			ZoomedCurrentImage = new SizeableImage(false);
			ZoomedMasterImageTitle = s_ZoomedMasterImageTitleStart;
			CurrentImageTitle = s_CurrentImageTitleStart;
			MasterImageEnabled = true;
			ZoomedMasterImageEnabled = true;
		}

		/// <summary>
		/// Without a snapshot, builds one empty point per loaded image. With a snapshot, clones
		/// only rows whose file name the calibrator knows (or all rows when there is no calibrator)
		/// and puts the data set's master path and point back to their accepted values.
		/// </summary>
		private void ResetSelectedPoints()
		{
			if (m_UneditedPoints == null)
			{
				if (m_ImageFiles.IsNullOrEmpty())
				{
					SelectedPointsList = new ObservableCollection<SelectedImagePoint>();
				}
				else
				{
					SelectedPointsList = m_ImageFiles.Select(x => new SelectedImagePoint(x, m_Calibrator)).ToObservableCollection();
				}
			}
			else
			{
				SelectedPointsList = new ObservableCollection<SelectedImagePoint>();
				foreach (var selectedImage in m_UneditedPoints)
				{
					if ((m_Calibrator == null) || m_Calibrator.ImageFileNames.Contains(selectedImage.FileName))
					{
						SelectedPointsList.Add(selectedImage.Clone());
					}
				}

				if (m_CurrentDataSet != null)
				{
					m_CurrentDataSet.MasterImageFilePath = m_UneditedMasterImageFilePath;
					m_CurrentDataSet.MasterImageSelectedPoint = m_UneditedMasterImageSelectedPoint;
				}
			}
		}

		/// <summary>
		/// Returns true when nothing is loaded or the user agrees to clear; on "No", returns false
		/// and leaves everything unchanged.
		/// </summary>
		private bool ResetPhotoSet()
		{
			if (m_ImageFiles.IsNullOrEmpty())
			{
				return true;
			}

			var doReset = m_Dialogues.ShowYesNoDialogue("Clear loaded photos? Any unsaved information will be lost.",
			                                            s_DialogueTitle, "Yes", "No");
			if (!doReset)
			{
				return false;
			}

			InitialiseAll();
			ClearAllButtons();
			return true;
		}

		/// <summary>
		/// Loads the master pane and resets titles. The loop below clears a row only when exactly
		/// one row has an X value: with X set only on row 2, row 2 is emptied, but with X set on
		/// rows 2 and 5 nothing changes. Button 1 is cleared until a master point is chosen.
		/// </summary>
		private void DisplayMasterImage()
		{
			SetMainMasterImageDisplay();

			ZoomedMasterImageTitle = s_ZoomedMasterImageTitleStart;
			CurrentImageTitle = s_CurrentImageTitleStart;

			//Unset master if selected
			var selectedIndex = -1;
			foreach (var imagePoint in SelectedPointsList)
			{
				if (imagePoint.X != null)
				{
					if (selectedIndex >= 0)
					{
						selectedIndex = -1;
						break;
					}

					selectedIndex = SelectedPointsList.IndexOf(imagePoint);
				}
			}

			if (selectedIndex >= 0)
			{
				var selectedPoint = new SelectedImagePoint(SelectedPointsList[selectedIndex].FilePath, m_Calibrator);
				SelectedPointsList[selectedIndex] = selectedPoint;
			}

			m_ButtonSettings.ClearButton1();
			m_SetInformationText.InformationText = s_MasterImageSelectionInformation;
		}

		/// <summary>
		/// Returns silently without a master path, and with a dialogue if no image could be made;
		/// in both cases the previous master image stays shown.
		/// </summary>
		private void SetMainMasterImageDisplay()
		{
			if (string.IsNullOrEmpty(m_CurrentDataSet.MasterImageFilePath))
			{
				return;
			}

			var masterImageSource = CreateImageSourceFromBitmapFile(m_CurrentDataSet.MasterImageFilePath);
			if (masterImageSource == null)
			{
				m_Dialogues.ShowInformationDialogue("Could not create image from file.",
				                                    s_DialogueTitle, DialogueServices.MessageType.Information);
				return;
			}

			m_MasterImageSource = masterImageSource;
			MasterImage.Child = CreateImageFromImageSource(m_MasterImageSource);
			var masterImageName = Path.GetFileNameWithoutExtension(m_CurrentDataSet.MasterImageFilePath);
			MasterImageTitle = "Master Image: " + masterImageName;
		}

		/// <summary>
		/// Uses the target that the SizeableImage tracks, not the raw mouse position.
		/// </summary>
		private void MasterImageSelectPoint(MouseButtonEventArgs e)
		{
			if (e.Source is IInputElement thisWindow)
			{
				SetSelectedMasterPoint(MasterImage.CurrentTarget.Value);
			}
		}

		/// <summary>
		/// The point is displayed first, then stored in the data set.
		/// </summary>
		private void SetSelectedMasterPoint(Point masterTarget)
		{
			DisplaySelectedMasterPoint(masterTarget);
			m_CurrentDataSet.MasterImageSelectedPoint = masterTarget;
		}

		/// <summary>
		/// The click position is relative to the zoomed pane, so it is converted to image
		/// coordinates before moving the crosshair on the full master view and updating the master
		/// row.
		/// </summary>
		private void ZoomedMasterSelectPoint(MouseButtonEventArgs e)
		{
			if (e.Source is IInputElement thisWindow)
			{
				var mousePoint = e.GetPosition(thisWindow);
				var point = ZoomedMasterImage.GetTransformedPoint(mousePoint);
				
				MasterImage.AddCrossHairs(point);
				UpdateMasterSelectedPoint(point);
				m_CurrentDataSet.MasterImageSelectedPoint = point;
			}
		}

		/// <summary>
		/// A new Image element is built from the cached source, because a WPF element can have only
		/// one parent and the full pane already holds one. The view is zoomed to the settings'
		/// default level, and Start Picking is offered once a scan point exists.
		/// </summary>
		private void DisplaySelectedMasterPoint(Point target)
		{
			ZoomedMasterImage.Child = CreateImageFromImageSource(m_MasterImageSource);
			ZoomedMasterImage.CentreAndZoomAroundPoint(target, m_CalibratorSettings.DefaultZoomLevel);
			ZoomedMasterImage.AddCrossHairs(target);

			var masterImageName = Path.GetFileNameWithoutExtension(m_CurrentDataSet.MasterImageFilePath);
			ZoomedMasterImageTitle = "Master Image Detail: " + masterImageName;
			
			UpdateMasterSelectedPoint(target);
			if (m_CurrentDataSet.ScanPoint.HasBeenSet)
			{
				SetStartPickingButton();
			}
		}

		/// <summary>
		/// Replaces the master row with a point carrying the target and the scan point. The master
		/// file must already be a row, otherwise IndexOf returns -1 and the assignment fails.
		/// </summary>
		private void UpdateMasterSelectedPoint(Point target)
		{
			var selectedImage = new SelectedImagePoint(m_CurrentDataSet.MasterImageFilePath, target, m_Calibrator, m_CurrentDataSet.ScanPoint);
			var point = SelectedPointsList.FirstOrDefault(x => x.FilePath == m_CurrentDataSet.MasterImageFilePath);
			var indexOfPoint = SelectedPointsList.IndexOf(point);
			SelectedPointsList[indexOfPoint] = selectedImage;
		}

		/// <summary>
		/// The mode flags are set before anything changes the index, so the setter loads images
		/// into the current pane. Re-adding the master pick records the master's row.
		/// </summary>
		private void StartPicking()
		{
			PointsTableEnabled = true;
			m_PickingPoints = true;
			m_AwaitingEditMode = false;
			ClearAllButtons();
			SetRejectPointsButton();
			MasterImageEnabled = false;
			ZoomedMasterImageEnabled = false;
			PointsTableFocused = true;

			m_CurrentImageFilePath = m_CurrentDataSet.MasterImageFilePath;
			m_MasterImageIndex = AddSelectedPointToList(m_CurrentDataSet.MasterImageSelectedPoint.Value, out _);
			var currentCheckIndex = m_MasterImageIndex;
			// The start row is traced as follows. With 6 rows and row 2 selected, the check index
			// is 1, so row 2 is shown. With row 5 (the last) selected, the check index is 4, then
			// drops to 2, so row 3 is shown. With no selection, picking starts on the row after
			// the master.
			if (SelectedPointsSelectedIndex >= 0)
			{
				currentCheckIndex = SelectedPointsSelectedIndex - 1;
			}

			//If clicked on last image, move up 2 from this position so that first image can be edited
			if (currentCheckIndex + 1 == SelectedPointsList.Count)
			{
				currentCheckIndex -= 2;
			}

			ShowNextImage(currentCheckIndex);
			m_SetInformationText.InformationText = s_PointPickingHelp;
			m_OnPickingPointsChanged?.Invoke(true);
		}

		/// <summary>
		/// The picks are cloned separately into the data set and into the snapshot, so later grid
		/// edits change neither. Because the snapshot is now non-null, StopPointPicking moves to
		/// awaiting-edit mode.
		/// </summary>
		private void AcceptPoints()
		{
			var points = new ObservableCollection<SelectedImagePoint>();
			m_UneditedMasterImageFilePath = m_CurrentDataSet.MasterImageFilePath;
			m_UneditedMasterImageSelectedPoint = m_CurrentDataSet.MasterImageSelectedPoint;
			m_UneditedPoints = new ObservableCollection<SelectedImagePoint>();

			foreach (var imagePoint in SelectedPointsList)
			{
				points.Add(imagePoint.Clone());
				m_UneditedPoints.Add(imagePoint.Clone());
			}
			
			m_CurrentDataSet.ImagePoints = points;
			m_OnSelectedPointsChanged?.Invoke();
			m_OnPickingPointsChanged?.Invoke(false);
			StopPointPicking();
		}

		/// <summary>
		/// After confirmation, rebuilds the list from the snapshot, or as an empty list for a new
		/// set, and leaves picking mode. The selected image is then redrawn from the restored row.
		/// </summary>
		private void RejectPoints()
		{
			var confirmation = m_Dialogues.ShowYesNoDialogue("Are you sure you want to discard these " +
			                                                 (m_UneditedPoints == null ? "points" : "changes") + "?",
			                                                 s_DialogueTitle, "Yes", "No");
			if (confirmation)
			{
				ResetSelectedPoints();
				StopPointPicking();
				if (SelectedPointsSelectedIndex >= 0)
				{
					ShowImageAtIndex(SelectedPointsSelectedIndex);
				}
				m_OnPickingPointsChanged?.Invoke(false);
			}
		}

		/// <summary>
		/// With no accepted points, goes back to master selection with Start Picking offered;
		/// otherwise waits in edit mode.
		/// </summary>
		private void StopPointPicking()
		{
			m_PickingPoints = false;
			if (m_UneditedPoints == null)
			{
				MasterImageEnabled = true;
				ZoomedMasterImageEnabled = true;
				ZoomedCurrentImage = new SizeableImage(false);
				CurrentImageTitle = s_CurrentImageTitleStart;
				ClearAllButtons();
				SetStartPickingButton();
			}
			else
			{
				AwaitEditingMode();
			}
		}

		/// <summary>
		/// On a first pick for an image, waits briefly and then advances to the next row. On a
		/// re-pick it stays put, writing the index field directly so the setter does not reload the
		/// image. A pick on the master row also moves the master crosshair and the zoomed master
		/// view.
		/// </summary>
		private async void SelectPointAndIncrement(MouseButtonEventArgs e)
		{
			if (!PointsTableEnabled)
			{
				return;
			}
			
			if (e.Source is IInputElement thisWindow)
			{
				var selectedPoint = ZoomedCurrentImage.CurrentTarget.Value;
				var currentIndex = AddSelectedPointToList(selectedPoint, out var alreadyHadPointSet);
				if (currentIndex == m_MasterImageIndex)
				{
					MasterImage.RemoveCrosshairs();
					MasterImage.AddCrossHairs(ZoomedCurrentImage.CurrentTarget.Value);
					DisplaySelectedMasterPoint(ZoomedCurrentImage.CurrentTarget.Value);
					m_CurrentDataSet.MasterImageSelectedPoint = ZoomedCurrentImage.CurrentTarget.Value;
				}

				CheckForAcceptButtonAvailable();
				
				if (!alreadyHadPointSet)
				{
					await Task.Delay(s_DelayBeforeNextImageMS);
					ShowNextImage(currentIndex);
				}
				else
				{
					m_SelectedPointsSelectedIndex = currentIndex;
				}
			}
		}

		/// <summary>
		/// Offers Accept as soon as the data set's sufficiency rule is met, and withdraws it when a
		/// deletion drops below that rule.
		/// </summary>
		private void CheckForAcceptButtonAvailable()
		{
			if (XYZPointDataSet.HasSufficientPoints(SelectedPointsList))
			{
				SetUsePointsButton();
			}
			else
			{
				m_ButtonSettings.ClearButton1();
			}
		}

		/// <summary>
		/// Replaces the row for m_CurrentImageFilePath with the new pick, running on the UI
		/// dispatcher. alreadyHadPointSet reports whether that row already had a distance. Any
		/// exception is swallowed, and then the result stays -1 with the flag false.
		/// </summary>
		private int AddSelectedPointToList(Point selectedPoint, out bool alreadyHadPointSet)
		{
			var indexOfPoint = -1;
			alreadyHadPointSet = false;
			
			m_LatestTarget = selectedPoint;
			try
			{
				var hadPointSet = false;
				Application.Current.Dispatcher.Invoke(() =>
				{
					var selectedImage = new SelectedImagePoint(m_CurrentImageFilePath, selectedPoint, m_Calibrator, m_CurrentDataSet.ScanPoint);
					var point = SelectedPointsList.FirstOrDefault(x => x.FilePath == m_CurrentImageFilePath);
					indexOfPoint = SelectedPointsList.IndexOf(point);
					hadPointSet = point.Distance != null;
					SelectedPointsList[indexOfPoint] = selectedImage;
				});
				alreadyHadPointSet = hadPointSet;
			}
			catch
			{
				//Ok
			}

			return indexOfPoint;
		}

		/// <summary>
		/// Advances only when not on the last row; for example, with 6 rows an index of 5 stays
		/// where it is.
		/// </summary>
		private void ShowNextImage(int currentIndex)
		{
			if (currentIndex < SelectedPointsList.Count -1)
			{
				SelectedPointsSelectedIndex = currentIndex + 1;
			}
		}

		/// <summary>
		/// Keeps the user's current zoom level across images once the pane holds an image, and uses
		/// the default zoom otherwise. A row with a saved pick is centred and cross-haired on it;
		/// in awaiting-edit mode, live crosshairs are stopped.
		/// </summary>
		private void ShowImageAtIndex(int index)
		{
			Application.Current.Dispatcher.Invoke(() =>
			{
				double zoomLevel = m_CalibratorSettings.DefaultZoomLevel;
				if ((ZoomedCurrentImage != null) && (ZoomedCurrentImage.Child != null))
				{
					if (ZoomedCurrentImage.CurrentZoomLevel != null)
					{
						zoomLevel = ZoomedCurrentImage.CurrentZoomLevel.Value;
					}
				}

				m_CurrentImageFilePath = SelectedPointsList[index].FilePath;
				var currentImageSource = CreateImageSourceFromBitmapFile(m_CurrentImageFilePath);
				if (currentImageSource == null)
				{
					m_Dialogues.ShowInformationDialogue("Could not create image from file.",
					                                    s_DialogueTitle, DialogueServices.MessageType.Information);
					return;
				}

				ZoomedCurrentImage.Child = CreateImageFromImageSource(currentImageSource);
				if (m_AwaitingEditMode)
				{
					ZoomedCurrentImage.StopCrossHairs();
				}
				else
				{
					ZoomedCurrentImage.StartCrossHairs();
				}

				var selectedImageName = Path.GetFileNameWithoutExtension(SelectedPointsList[index].FileName);
				CurrentImageTitle = "Current Image: " + selectedImageName;
				if (SelectedPointsList[index].X != null)
				{
					var point = new Point(SelectedPointsList[index].X.Value, SelectedPointsList[index].Y.Value);
					ZoomedCurrentImage.CentreAndZoomAroundPoint(point, zoomLevel);
					ZoomedCurrentImage.AddCrossHairs(point);
				}
				else
				{
					ZoomedCurrentImage.CentreAndZoomAroundPoint(m_LatestTarget, zoomLevel);
				}
			});
		}

		/// <summary>
		/// Delete clears the selected row's pick. Deleting the master pick needs confirmation and
		/// promotes the first row still holding XY to master. If no row holds XY, the master falls
		/// back to the first image and master selection restarts. Up and Down move within bounds.
		/// </summary>
		private void SelectedPointListPreviewKeyDown(KeyEventArgs e)
		{
			if (!PointsTableEnabled)
			{
				return;
			}
			
			if (e.Key == Key.Delete) //Delete Point
			{
				if (SelectedPointsSelectedIndex < 0)
				{
					return;
				}

				if ((SelectedPointsList == null) ||
				    (SelectedPointsSelectedIndex >= SelectedPointsList.Count))
				{
					return;
				}

				// m_MasterImageIndex is non-negative only once picking has started, so before that
				// a deletion is always treated as an ordinary row.
				if (m_MasterImageIndex >= 0)
				{
					if (m_MasterImageIndex == SelectedPointsSelectedIndex)
					{
						var deleteMaster = m_Dialogues.ShowYesNoDialogue("Are you sure you want to delete the master image point?",
						                                                 s_DialogueTitle, "Yes", "No");
						if (!deleteMaster)
						{
							return;
						}

						SelectedPointsList[SelectedPointsSelectedIndex] = new SelectedImagePoint(SelectedPointsList[SelectedPointsSelectedIndex].FilePath, m_Calibrator);
						// The master row has just been cleared, so a count of zero means no picks
						// are left anywhere.
						if (SelectedPointsList.Count(x => x.HasXYSet) == 0)
						{
							m_CurrentDataSet.MasterImageFilePath = m_ImageFiles[0];
							m_CurrentDataSet.MasterImageSelectedPoint = null;
							InitialisePicked();
							DisplayMasterImage();
							return;
						}

						var newMasterPoint = SelectedPointsList.FirstOrDefault(x => x.HasXYSet);
						if (newMasterPoint == null)
						{
							m_Dialogues.ShowInformationDialogue("Cannot delete master image - no alternative found.",
							                                    s_DialogueTitle, DialogueServices.MessageType.Alert);
							return;
						}

						m_MasterImageIndex = SelectedPointsList.IndexOf(newMasterPoint);
						
						m_CurrentDataSet.MasterImageFilePath = newMasterPoint.FilePath;
						ZoomedMasterImage = new SizeableImage(false);

						SetMainMasterImageDisplay();
						SetSelectedMasterPoint(new Point(newMasterPoint.X.Value, newMasterPoint.Y.Value));
						// SetSelectedMasterPoint has just stored this point, so Value is set here.
						MasterImage.AddCrossHairs(m_CurrentDataSet.MasterImageSelectedPoint.Value);
						
						SelectedPointsSelectedIndex = m_MasterImageIndex;
					}
					else
					{
						SelectedPointsList[SelectedPointsSelectedIndex] = new SelectedImagePoint(SelectedPointsList[SelectedPointsSelectedIndex].FilePath, m_Calibrator);
						ZoomedCurrentImage.RemoveCrosshairs();
					}
				}
				else
				{
					SelectedPointsList[SelectedPointsSelectedIndex] = new SelectedImagePoint(SelectedPointsList[SelectedPointsSelectedIndex].FilePath, m_Calibrator);
					ZoomedCurrentImage.RemoveCrosshairs();
				}
				
				CheckForAcceptButtonAvailable();
			}
			else if (e.Key == Key.Down)
			{
				if (SelectedPointsSelectedIndex < SelectedPointsList.Count - 1)
				{
					SelectedPointsSelectedIndex += 1;
				}
			}
			else if (e.Key == Key.Up)
			{
				if (SelectedPointsSelectedIndex > 0)
				{
					SelectedPointsSelectedIndex -= 1;
				}
			}
			
			//Keep this event from going to the grid
			e.Handled = true;
		}

		/// <summary>
		/// Also replaces the whole information text with the pre-picking help.
		/// </summary>
		private void SetStartPickingButton()
		{
			m_ButtonSettings.SetButton1(s_StartXYZ, StartPicking);
			m_SetInformationText.InformationText = s_PrePickingHelp;
		}

		private void SetRejectPointsButton()
		{
			// Says "Changes" when an accepted snapshot exists and "Points" otherwise.
			m_ButtonSettings.SetButton2("Reject " + (m_UneditedPoints == null ? "Points" : "Changes"), RejectPoints);
		}
		
		private void SetUsePointsButton()
		{
			m_ButtonSettings.SetButton1("Accept " + (m_UneditedPoints == null ? "Points" : "Changes"), AcceptPoints);
		}

		private void SetEditDataSetButton()
		{
			// Editing re-enters the same picking flow used for a new set.
			m_ButtonSettings.SetButton1(s_EditPoints, StartPicking);
		}

		private void ClearAllButtons()
		{
			m_ButtonSettings.ClearAllButtons();
		}
		
		/// <summary>
		/// A new element is made on each call, since one element cannot be shown in two panes.
		/// </summary>
		private Image CreateImageFromImageSource(ImageSource source)
		{
			return new Image
			{
				Source = source
			};
		}

		/// <summary>
		/// The System.Drawing bitmap is disposed when this method returns, after conversion; a
		/// missing or unreadable file makes the Bitmap constructor throw.
		/// </summary>
		private ImageSource CreateImageSourceFromBitmapFile(string bitmapFile)
		{
			using var bmp = new Bitmap(bitmapFile);
			return CreateImageSourceFromBitmap(bmp);
		}

		/// <summary>
		/// GetHbitmap creates a GDI handle that is not released automatically, so the finally block
		/// deletes it even if the conversion throws.
		/// </summary>
		private ImageSource CreateImageSourceFromBitmap(Bitmap image)
		{
			ImageSource source = null;
			var hBitmap = IntPtr.Zero;
			try
			{
				hBitmap = image.GetHbitmap();
				source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
				                                               IntPtr.Zero,
				                                               System.Windows.Int32Rect.Empty,
				                                               BitmapSizeOptions.FromWidthAndHeight(image.Width,
				                                                                                    image.Height));
			}
			finally 
			{
				if (hBitmap != IntPtr.Zero)
				{
					DeleteObject(hBitmap);
				}
			}

			return source;
		}
	}
}
