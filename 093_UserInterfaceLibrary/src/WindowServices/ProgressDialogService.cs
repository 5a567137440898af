using UserInterfaceLibrary.Dialog;

namespace UserInterfaceLibrary.WindowServices
{
	/// <summary>
	/// Wraps a modeless progress window. The view model is created with the window, so Label and
	/// CurrentProgress can be read and set before ShowDialog is called.
	/// </summary>
	public class ProgressDialogService : IWindowDialogService
	{
		// Number of calls to IncrementProgressBar the client is expecting to make
		int m_Steps;

		// Amount each increment will be. This is calculated as 100 / Steps
		double m_Increment; 

		// The model that holds the Progress and Information to be shown.
		ProgressDialogViewModel m_ProgressDialogViewModel;

		// The window View - This is a basic View
		ProgressDialog m_ProgressDialog;

		/// <summary>
		/// A value from [0..100] indicating how long this dialogue thinks it is to completion.
		/// </summary>
		public double CurrentProgress
		{
			get { return m_ProgressDialogViewModel.Progress; }
		}

		/// <summary>
		/// Label of the progress dialogue
		/// </summary>
		public string Label
		{
			get { return m_ProgressDialogViewModel.Label; }
			set { m_ProgressDialogViewModel.Label = value; }
		}

		/// <summary>
		/// Provides the ability to set up a Progress dialog but without setting the number of steps. This should be determined by the calling code.
		/// </summary>
		/// <param name="label"></param>
		internal ProgressDialogService(string label)
		{
			SetupDialog(label);
		}

		/// <summary>
		/// Provides the ability to set up a Progress dialog indicating the completion of a task.
		/// </summary>
		/// <param name="label">The header that will be shown</param>
		/// <param name="steps">The amount of times you intent to call <see cref="IncrementProgressBar"/></param>
		internal ProgressDialogService(string label, int steps)
		{
			SetupDialog(label);
			m_Steps = steps;
			// Spreads 0..100 evenly over the expected calls. For example, 4 steps gives 25 per
			// call, so the fourth call reaches 100. Calling more often than steps pushes Progress
			// past 100.
			m_Increment = 100.0f / steps;
		}

		void SetupDialog(string label)
		{
			m_ProgressDialogViewModel = new ProgressDialogViewModel(label);
			m_ProgressDialogViewModel.Progress = 0.0;
			m_ProgressDialog = new ProgressDialog();
			m_ProgressDialog.DataContext = m_ProgressDialogViewModel;
		}


		/// <summary>
		/// Indicates to the dialog that a step has been completed.
		/// </summary>
		public void IncrementProgressBar()
		{
			// With the label-only constructor m_Steps stays 0 and m_Increment is never set, so
			// this does nothing. Callers of that constructor drive the bar through SetProgress
			// instead.
			if (m_Steps > 0)
			{
				m_ProgressDialogViewModel.Progress += m_Increment;
			}
		}

		/// <summary>
		/// Sets the progress of the progress bar to the value specified.
		/// </summary>
		/// <param name="progress">The desired position of the progress bar in the range 0 to 100.</param>
		public void SetProgress(double progress)
		{
			// The value is not clamped. A value outside 0..100 goes to the view model as it
			// stands.
			m_ProgressDialogViewModel.Progress = progress;
		}

		/// <summary>
		/// Informs the client that the dialog should now be displayed.
		/// </summary>
		public void ShowDialog()
		{
			// Show rather than ShowDialog, so the caller keeps running and can push progress while
			// the window is open.
			m_ProgressDialog.Show();
		}

		/// <summary>
		/// Informs the client that the progress dialogue should be closed.
		/// </summary>
		public void Close()
		{
			m_ProgressDialog.Close();
		}
	}
}
