using System.Windows;
using System.Windows.Media;

namespace Dalsara.plus4revitDock16.Views.WPF
{
    public static class VisualTreeUtils
    {
        /// <summary>
        /// The nearest visual parent of type T, or null when there is none.
        /// </summary>
        public static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            do
            {
                current = current == null ? null : VisualTreeHelper.GetParent(current);
            }
            while (current != null && !(current is T));

            return current as T;
        }
    }
}
