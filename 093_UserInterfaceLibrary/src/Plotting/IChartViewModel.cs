/*
 * A chart view model holding a WindowsFormsHost, the WPF element that hosts Windows Forms content.
 */
using System.Windows.Forms.Integration;

namespace UserInterfaceLibrary.Plotting
{
    public interface IChartViewModel
    {
        WindowsFormsHost WinFormsHost { get; set; }
    }
}
