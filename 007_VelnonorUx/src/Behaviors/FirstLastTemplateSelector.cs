/*
 * A template selector that picks a template by the item's position in its containing ItemsControl:
 * single, first, last or default. Null input and a missing parent fall back to DefaultTemplate.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Velnonor.Ux.Helpers;

namespace Velnonor.Ux.Behaviors
{
    [ExcludeFromCodeCoverage]
    public class FirstLastTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }

        public DataTemplate FirstItemTemplate { get; set; }

        public DataTemplate LastItemTemplate { get; set; }

        public DataTemplate SingleItemTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item == null || container == null)
            {
                return DefaultTemplate;
            }

            var parentList = container.TryFindParent<ItemsControl>();
            if (parentList == null)
            {
                return DefaultTemplate;
            }

            // Checked before the index tests, so a one-item list gets SingleItemTemplate even
            // though that item is both first and last.
            if (parentList.Items.Count == 1)
            {
                return SingleItemTemplate;
            }

            // IndexOf returns the first match, so if an item appears twice, both copies are placed
            // as the first one. For 3 items, index 0 gives First, 2 gives Last and 1 gives
            // Default.
            var index = parentList.Items.IndexOf(item);
            if (index == 0)
            {
                return FirstItemTemplate;
            }

            if (index == parentList.Items.Count - 1)
            {
                return LastItemTemplate;
            }

            return DefaultTemplate;
        }
    }
}
