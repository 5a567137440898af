using UserInterfaceLibrary.MVVMComponents;

namespace UserInterfaceLibrary.WindowServices
{
	/// <summary>
	/// View Model for the Progress dialogue
	/// </summary>
	class ProgressDialogViewModel : ViewModel
	{
		#region Methods & Properties


		/// <summary>
		/// Written only through Progress, so every change raises a notification for the bound view.
		/// </summary>
		double m_CurrentProgress;   
		string m_Label;

		/// <summary>
		/// Label that is displayed on the dialogue
		/// </summary>
        public string Label
        {
            get => m_Label;
            set
            {
                m_Label = value;
                notifyPropertyChanged("Label");
            }
        }

		/// <summary>
		/// Current level of completeness of the work
		/// </summary>
		public double Progress
        {
            get => m_CurrentProgress;
            set
            {
                m_CurrentProgress = value;
                notifyPropertyChanged("Progress");
            }
        }
        #endregion


        #region Constructors
        /// <summary>
        /// Initialises the Model for the ProgressDialogue
        /// </summary>
        /// <param name="label">Label that is displayed on the dialogue</param>
        public ProgressDialogViewModel(string label) : base(false)
		{
			Label = label;
			// The Label setter has already raised this notification, so this second one only
			// repeats it.
			notifyPropertyChanged("Label");
		}
		#endregion
	}
}
