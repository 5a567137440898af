using WPFViewModel = GarviTor.WPF.MVVMComponents.ViewModel;

namespace Vision.CameraCalibrator.ViewModels
{
	/// <summary>
	/// View model used to track selected points.
	/// </summary>
	public class SelectedPointsViewModel : WPFViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SelectedPointsViewModel"/> class.
		/// </summary>
		/// <param name="photoImagesVM">The photo images vm.</param>
		/// <param name="threeDScanVM">The three D scan vm.</param>
		public SelectedPointsViewModel(PhotoImagesViewModel photoImagesVM, ThreeDScanViewModel threeDScanVM)
		{
			// Both view models are kept as passed in, with no null check. The private setters fix
			// this pairing for the object's lifetime.
			SelectedXYPointsVM = photoImagesVM;
			SelectedXYZPointsVM = threeDScanVM;
		}

		/// <summary>
		/// Gets the currently selected XY model points.
		/// </summary>
		/// <value>
		/// The currently selected XY model points.
		/// </value>
		public PhotoImagesViewModel SelectedXYPointsVM { get; private set; }

		/// <summary>
		/// Gets the currently selected XYZ model points.
		/// </summary>
		/// <value>
		/// The currently selected XYZ model points.
		/// </value>
		public ThreeDScanViewModel SelectedXYZPointsVM { get; private set; }
	}
}
