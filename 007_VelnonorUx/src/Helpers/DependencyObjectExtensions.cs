using System.Windows;
using System.Windows.Media;

namespace Velnonor.Ux.Helpers
{
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// Walks up the visual tree (the logical tree for non-visual elements) and returns the
        /// first parent of type T, or null when there is none.
        /// </summary>
        public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            var parent = GetParent(child);
            while (parent != null)
            {
                if (parent is T found)
                {
                    return found;
                }

                parent = GetParent(parent);
            }

            return null;
        }

        private static DependencyObject GetParent(DependencyObject child)
        {
            if (child is Visual || child is System.Windows.Media.Media3D.Visual3D)
            {
                return VisualTreeHelper.GetParent(child) ?? LogicalTreeHelper.GetParent(child);
            }

            return LogicalTreeHelper.GetParent(child);
        }
    }
}
