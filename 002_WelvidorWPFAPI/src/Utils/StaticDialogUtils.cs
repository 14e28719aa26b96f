using System.Windows;
using System.Windows.Media;

namespace Welvidor.WPFAPI.Utils;

public static class StaticDialogUtils
{
    /// <summary>
    /// The nearest Window ancestor, or null when the element is not inside a window's visual tree.
    /// </summary>
    public static Window GetParentWindow(DependencyObject child) => FindVisualParent<Window>(child);

    /// <summary>
    /// The nearest ancestor of the given type in the visual tree, or null.
    /// </summary>
    public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject
    {
        // The search starts at the parent, so the child itself is never returned.
        var parent = VisualTreeHelper.GetParent(child);
        while (parent != null && parent is not T)
        {
            parent = VisualTreeHelper.GetParent(parent);
        }
        return parent as T;
    }

    /// <summary>
    /// The first descendant of the given type in the visual tree, or null.
    /// </summary>
    public static T FindVisualChild<T>(this DependencyObject parent) where T : DependencyObject
    {
        // Depth-first: the first child's whole subtree is searched before the second child. The
        // parent itself is never matched.
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            var found = child as T ?? FindVisualChild<T>(child);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
