/*
 * Picks tile button templates by each item's base class.
 */
#region

using System.Windows;
using System.Windows.Controls;

using InTouch.App.ViewModels;

#endregion

namespace InTouch.App.Views.Tile
{
    public class TileButtonTemplateSelector : ItemContainerTemplateSelector
    {
        #region Intrinsic

        public override DataTemplate SelectTemplate(object item, ItemsControl parentItemsControl)
        {
            // An item whose class derives from Y gets the template keyed by DataType Y, not its
            // own runtime type; FindResource throws when no such resource exists.
            var key = new DataTemplateKey(item.GetType().BaseType);
            return (DataTemplate) parentItemsControl.FindResource(key);
        }

        #endregion
    }
}
