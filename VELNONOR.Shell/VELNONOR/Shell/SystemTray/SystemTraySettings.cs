using System.Windows.Controls;
using System.Windows.Input;

namespace VELNONOR.Shell.SystemTray
{
    /// <summary>
    /// How a tray icon reacts: the commands of a left click and a double click, the menu of a right click.
    /// </summary>
    public class SystemTraySettings
    {
        public ICommand LeftClickCommand { get; set; }

        public ICommand DoubleClickCommand { get; set; }

        public ContextMenu ContextMenu { get; set; }
    }
}
