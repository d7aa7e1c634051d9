/*
 * Works out which ListView items are currently on screen. Each item's container is tested against
 * the bounds of the list's inner ScrollViewer, which FindChild locates by a breadth-first search
 * of the visual tree. GetLastVisibleItem builds on GetFirstVisibleItem: it starts one past the
 * first visible item and stops at the first container that is off screen. Items whose containers
 * have not been generated come back null from ContainerFromItem, and they count as not visible.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DFSSearchUI.Utils
{
    static class ListViewExtensions
    {
        /// <summary>
        /// Returns default(T) when no item passes the visibility test. That includes an empty list
        /// and a list where no ScrollViewer was found.
        /// </summary>
        public static T GetFirstVisibleItem<T>(this ListView lv)
        {
            T firstVisibleItem = default;
            var scrollViewer = FindChild<ScrollViewer>(lv);

            // The foreach casts each item to T, so T must match the items' runtime type or the
            // loop throws.
            foreach (T item in lv.Items)
            {
                var container = lv.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                bool isVisible = ListViewExtensions.IsVisibleToUser(container, scrollViewer);
                if (isVisible)
                {
                    firstVisibleItem = item;
                    break;
                }
            }

            return firstVisibleItem;
        }


        public static T GetLastVisibleItem<T>(this ListView lv)
        {
            T lastVisibleItem = default;

            var scrollViewer = FindChild<ScrollViewer>(lv);
            T firstVisibleItem = GetFirstVisibleItem<T>(lv);
            int indexFirst = lv.Items.IndexOf(firstVisibleItem);
            // If no first visible item was found, its index is -1 and the method gives up with
            // default(T).
            if (indexFirst < 0)
            {
                return default(T);
            }

            for (int i = indexFirst + 1; i < lv.Items.Count; i++)
            {
                var container = lv.ItemContainerGenerator.ContainerFromItem(lv.Items[i]) as FrameworkElement;
                bool isVisible = ListViewExtensions.IsVisibleToUser(container, scrollViewer);
                if (!isVisible)
                {
                    // The item before the first hidden one is the last visible item. For example,
                    // if items 3 to 7 are visible and item 8 is not, the loop stops at index 8 and
                    // returns item 7.
                    lastVisibleItem = (T)lv.Items[i - 1];
                    break;
                }
            }

            // This case is reached when every later item tested visible, or when the first visible
            // item is also the list's last item. The list's final item is then returned.
            if (lastVisibleItem == null)
            {
                lastVisibleItem = (T)lv.Items[lv.Items.Count - 1];
            }
            return lastVisibleItem;
        }


        /// <summary>
        /// Maps the element's own rectangle into the container's coordinates and compares only the
        /// vertical extents. Horizontal position plays no part.
        /// </summary>
        public static bool IsVisibleToUser(FrameworkElement element, FrameworkElement container, bool isTotallyVisible = false)
        {
            if (element == null || container == null)
            {
                return false;
            }

            if (element.Visibility != Visibility.Visible)
            {
                return false;
            }

            Rect bounds = element.TransformToVisual(container).TransformBounds(new Rect(0.0, 0.0, element.ActualWidth, element.ActualHeight));
            Rect rect = new Rect(0.0, 0.0, container.ActualWidth, container.ActualHeight);

            if (!isTotallyVisible)
            {
                // Any vertical overlap counts. For example, an item spanning 190 to 210 inside a
                // viewport 200 high is visible.
                return bounds.Top < rect.Bottom && bounds.Bottom > rect.Top;
            }
            else
            {
                // Both comparisons are strict, so an item whose edge lies exactly on the viewport
                // edge is not counted as totally visible.
                return bounds.Bottom < rect.Bottom && bounds.Top > rect.Top;
            }

        }

        /// <summary>
        /// Breadth-first search that returns the first descendant of type T, never the root itself.
        /// Each node's children are scanned from last to first, and the method returns null when no
        /// descendant matches.
        /// </summary>
        public static T FindChild<T>(this DependencyObject root) where T : class
        {
            var unvisited = new Queue<DependencyObject>();
            unvisited.Enqueue(root);

            while (0 < unvisited.Count)
            {
                var elem = unvisited.Dequeue();

                for (var i = VisualTreeHelper.GetChildrenCount(elem) - 1; 0 <= i; i--)
                {
                    var child = VisualTreeHelper.GetChild(elem, i);
                    var tChild = child as T;

                    if (tChild != null) return tChild;
                    else unvisited.Enqueue(child);
                }
            }

            return null;
        }
    }
}
