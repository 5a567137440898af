using System.Windows.Controls;

namespace InTouch.Bootstrap.Components.Wizard.Pages
{
	/// <summary>
	/// Interaction logic for GDPRView.xaml
	/// </summary>
	public partial class GDPRView : UserControl
	{
		/// <summary>
		/// Loads the XAML layout for the GDPR page.
		/// </summary>
		public GDPRView()
		{
			InitializeComponent();
		}
	}
}
