/*
 * WPF user control code-behind whose constructor only loads the layout defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarroDex.Presentation.EightAxis
{
	/// <summary>
	/// Interaction logic for HardwareConfigurationSettingView.xaml
	/// </summary>
	public partial class HardwareConfigurationSettingView : UserControl
	{
		public HardwareConfigurationSettingView()
		{
			// Named elements from the XAML stay null until this generated call runs.
			InitializeComponent();
		}
	}
}
