using System.Windows.Controls;

namespace InTouch.Bootstrap.Components.Wizard.Pages
{
	/// <summary>
	/// Interaction logic for SetupModeChoiceView.xaml
	/// </summary>
	public partial class SetupModeChoiceView : UserControl
	{
		/// <summary>
		/// Loads the XAML layout for the setup mode choice page.
		/// </summary>
		public SetupModeChoiceView()
		{
			InitializeComponent();
		}
	}
}
