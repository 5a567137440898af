using System.Windows;
using System.Windows.Controls;
using GarroDex.Interfaces.FileIo;

namespace GarroDex.Presentation.EightAxis
{
	/// <summary>
	/// Interaction logic for HardwareConfigurationSettingView.xaml
	/// </summary>
	public partial class HardwareConfigurationSettingView : UserControl
	{
		public HardwareConfigurationSettingView()
		{
			InitializeComponent();
		}
	}
}
