/*
 * Attached behavior that runs a command when a ListView is scrolled close to the bottom. Setting
 * LoadMoreCommand hooks the ListView's Loaded event. On Loaded, the inner ScrollViewer is found in
 * the visual tree and its ScrollChanged is hooked. Each scroll change then checks the distance
 * from the bottom against ScrollThreshold.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Aldavel.Views.Behavior
{
    public static class InfiniteScrollBehavior
    {
        public static readonly DependencyProperty LoadMoreCommandProperty =
            DependencyProperty.RegisterAttached("LoadMoreCommand", typeof(ICommand), typeof(InfiniteScrollBehavior),
                new PropertyMetadata(null, OnLoadMoreCommandChanged));

        /// <summary>
        /// The distance, in device-independent pixels, from the bottom at which loading starts; it
        /// is read from the ListView, not from the ScrollViewer.
        /// </summary>
        public static readonly DependencyProperty ScrollThresholdProperty =
            DependencyProperty.RegisterAttached("ScrollThreshold", typeof(double), typeof(InfiniteScrollBehavior),
                new PropertyMetadata(100.0)); // Default threshold: 100px

        public static void SetLoadMoreCommand(DependencyObject obj, ICommand value) => obj.SetValue(LoadMoreCommandProperty, value);
        public static ICommand GetLoadMoreCommand(DependencyObject obj) => (ICommand)obj.GetValue(LoadMoreCommandProperty);

        public static void SetScrollThreshold(DependencyObject obj, double value) => obj.SetValue(ScrollThresholdProperty, value);
        public static double GetScrollThreshold(DependencyObject obj) => (double)obj.GetValue(ScrollThresholdProperty);

        /// <summary>
        /// Only ListView targets are wired. Hooking Loaded, not the tree directly, waits until the
        /// template, and with it the ScrollViewer, has been built.
        /// </summary>
        private static void OnLoadMoreCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ListView listView)
            {
                // Removing a handler that was never added does nothing, so this remove-then-add
                // pair always leaves exactly one subscription.
                listView.Loaded -= ListView_Loaded; // Prevent duplicate subscriptions
                listView.Loaded += ListView_Loaded;
            }
        }

        /// <summary>
        /// If the template has no ScrollViewer, the behavior quietly does nothing.
        /// </summary>
        private static void ListView_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is not ListView listView) return;

            var scrollViewer = FindChild<ScrollViewer>(listView);
            if (scrollViewer == null) return;

            scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged; // Unsubscribe before re-subscribing
            scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
        }

        /// <summary>
        /// Runs on every ScrollChanged, including changes of content size. Only CanExecute stops
        /// the command from running again while the view stays near the bottom.
        /// </summary>
        private static void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (sender is not ScrollViewer scrollViewer) return;

            // The ScrollViewer is part of the ListView's template, so TemplatedParent leads back
            // to the ListView that holds the attached values.
            var listView = scrollViewer.TemplatedParent as ListView;
            if (listView == null) return;

            // Example: with ScrollableHeight 1000 and the default threshold of 100, an offset of
            // 901 gives 1001 > 1000 and triggers a load; an offset of 900 does not.
            double threshold = GetScrollThreshold(listView);

            // Check if user is near the bottom
            if (scrollViewer.VerticalOffset + threshold > scrollViewer.ScrollableHeight)
            {
                var command = GetLoadMoreCommand(listView);
                if (command != null && command.CanExecute(null))
                {
                    command.Execute(null); // Execute LoadMore when close to bottom
                }
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns the first descendant of type T, or
        /// null if none is found.
        /// </summary>
        private static T? FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T typedChild) return typedChild;

                var result = FindChild<T>(child);
                if (result != null) return result;
            }
            return null;
        }
    }
}
