using PointsLib;
using System.Windows;
using UserInterfaceLibrary.Dialog;
using MathsLib;

namespace UserInterfaceLibrary.WindowServices
{
	/// <summary>
	/// Since all three buttons yield the same DialogResult, the chosen button is read from the view
	/// model instead.
	/// </summary>
	public class SetGlobalShiftDialog : IWindowDialogService
	{
		// This class is a workaround to solve the issue that while the yes to all button of this dialog returns true to the dialog result,
		// the yes and no button also do this. Therefore, this class is required to distinguish between the different buttons
		public enum GlobalShiftResponses
		{
			No,
			Yes,
			YesToAll
		}

		GlobalShiftResponses m_Result;
		private Style m_WindowStyle;
		private I3DCoordinate m_Point;
		private Vector3d m_TranslationVector;

		public GlobalShiftResponses Result
		{
			get
			{
				return m_Result;
			}
		}

		public Vector3d TranslationVector
		{
			get
			{
				return m_TranslationVector;
			}
		}

		internal SetGlobalShiftDialog(I3DCoordinate point, Style windowStyle)
		{
			m_Point = point;
			m_WindowStyle = windowStyle;
		}

		public void ShowDialog()
		{
			var window = new SetGlobalShiftView();
			window.Style = m_WindowStyle;
			var vm = new SetGlobalShiftViewModel(m_Point);
			window.DataContext = vm;
			window.ShowDialog();
			// When the window was closed without a button, the view model is asked to settle
			// SelectedResponse before it is read.
			if (!vm.DidThisWindowCloseGracefully)
			{
				vm.PerformResponseCheck();
			}
			m_Result = vm.SelectedResponse;
			// The offset is copied even on No, so check Result before applying it.
			m_TranslationVector = new Vector3d(vm.OffsetX, vm.OffsetY, vm.OffsetZ);
		}
	}
}
