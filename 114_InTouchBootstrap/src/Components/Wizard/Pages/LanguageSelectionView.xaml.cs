using System.Windows.Controls;

namespace InTouch.Bootstrap.Components.Wizard.Pages
{
	/// <summary>
	/// Interaction logic for LanguageSelectionView.xaml
	/// </summary>
	public partial class LanguageSelectionView : UserControl
	{
		/// <summary>
		/// Loads the XAML layout for the language page.
		/// </summary>
		public LanguageSelectionView()
		{
			InitializeComponent();
		}
	}
}
