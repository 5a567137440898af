/*
 * A view model exposing a read-only collection of WPF menu items and a settable flag for whether
 * the context menu is visible.
 */
using System.Collections.Generic;
using UserInterfaceLibrary.Menus;

namespace UserInterfaceLibrary._3DViewer
{
    public interface IContextMenuViewModel : Graphics.IViewModel
    {
        IReadOnlyCollection<WPFMenuItem> ContextMenuItems { get; }
        bool IsContextMenuVisible { get; set; }
    }
}
