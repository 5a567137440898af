/*
 * Lets a WPF application show a Windows Forms notify icon in the notification area. The
 * constructor wires the notify icon's mouse events to the commands and menu in the settings and
 * shows the icon at once. Icon and ToolTipText pass straight through to the notify icon, and
 * Dispose hides it, then releases it.
 */
using System;
using System.Drawing;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Forms = System.Windows.Forms;

namespace VELNONOR.Shell.SystemTray
{
    /// <summary>
    /// One icon in the notification area: its image and tool tip, the click commands and the WPF context menu.
    /// </summary>
    public class TaskBarIcon : IDisposable
    {
        private readonly Forms.NotifyIcon _notifyIcon = new();

        public TaskBarIcon(SystemTraySettings settings)
        {
            // The settings object is read when a click arrives, so commands or a menu set on it
            // later still take effect; clicks of the middle button do nothing.
            _notifyIcon.MouseClick += (_, args) =>
            {
                if (args.Button == Forms.MouseButtons.Left)
                {
                    Execute(settings.LeftClickCommand);
                }
                else if (args.Button == Forms.MouseButtons.Right && settings.ContextMenu != null)
                {
                    // The WPF menu opens where the pointer is.
                    settings.ContextMenu.Placement = PlacementMode.MousePoint;
                    settings.ContextMenu.IsOpen = true;
                }
            };
            _notifyIcon.MouseDoubleClick += (_, args) =>
            {
                if (args.Button == Forms.MouseButtons.Left)
                {
                    Execute(settings.DoubleClickCommand);
                }
            };
            _notifyIcon.Visible = true;
        }

        public Icon Icon
        {
            get => _notifyIcon.Icon;
            set => _notifyIcon.Icon = value;
        }

        /// <summary>
        /// The notification area shows at most 127 characters.
        /// </summary>
        public string ToolTipText
        {
            get => _notifyIcon.Text;
            // Longer text is cut to its first 127 characters, so a 200-character text shows only
            // its first 127; null passes through unchanged.
            set => _notifyIcon.Text = value is { Length: > 127 } ? value[..127] : value;
        }

        private static void Execute(ICommand command)
        {
            // A null command, or one whose CanExecute returns false, is skipped; commands always
            // get a null parameter.
            if (command?.CanExecute(null) == true)
            {
                command.Execute(null);
            }
        }

        public void Dispose()
        {
            // Hiding first takes the icon out of the notification area before the notify icon is
            // released.
            _notifyIcon.Visible = false;
            _notifyIcon.Dispose();
        }
    }
}
