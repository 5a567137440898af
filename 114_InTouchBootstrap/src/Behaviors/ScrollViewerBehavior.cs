/*
 * Adds two attached properties to a WPF ScrollViewer: a one-shot scroll-to-top trigger and a
 * command that runs when the viewer reaches the bottom. Setting the command property hooks Loaded.
 * Loaded then swaps itself for Unloaded and ScrollChanged. Unloaded removes those two handlers and
 * re-arms Loaded, so a viewer that is loaded again resumes reporting. The handlers are static and
 * share no state beyond the attached values on each viewer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace InTouch.Bootstrap.Behaviors
{
    public class ScrollViewerBehavior
    {
        public static readonly DependencyProperty AutoScrollToTopProperty = DependencyProperty.RegisterAttached(
            "AutoScrollToTop", typeof(bool), typeof(ScrollViewerBehavior),
            new PropertyMetadata(false, (o, e) =>
            {
                if (o is not ScrollViewer scrollViewer || !(bool)e.NewValue)
                    return;

                scrollViewer.ScrollToTop();
                // Resetting to false means the next binding of true is a real change and fires
                // this callback again. The reset itself re-enters the callback with NewValue
                // false, which returns at the guard above.
                SetAutoScrollToTop(o, false);
            }));
        
        public static bool GetAutoScrollToTop(DependencyObject obj) => (bool)obj.GetValue(AutoScrollToTopProperty);
        public static void SetAutoScrollToTop(DependencyObject obj, bool value) => obj.SetValue(AutoScrollToTopProperty, value);
        

        public static readonly DependencyProperty ScrollAtBottomCommandProperty = DependencyProperty.RegisterAttached(
            "ScrollAtBottomCommand", typeof(ICommand), typeof(ScrollViewerBehavior),
            new FrameworkPropertyMetadata(null, OnScrollToBottomPropertyChanged));
        
        public static ICommand GetScrollAtBottomCommand(DependencyObject ob) => (ICommand)ob.GetValue(ScrollAtBottomCommandProperty);
        public static void SetScrollAtBottomCommand(DependencyObject ob, ICommand value) => ob.SetValue(ScrollAtBottomCommandProperty, value);
        

        private static void OnScrollToBottomPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is not ScrollViewer scrollViewer)
                return;

            scrollViewer.Loaded += OnScrollViewerLoaded;
        }

        private static void OnScrollViewerLoaded(object sender, RoutedEventArgs e)
        {
            ((ScrollViewer)sender).Loaded -= OnScrollViewerLoaded;
            ((ScrollViewer)sender).Unloaded += OnScrollViewerUnloaded;
            ((ScrollViewer)sender).ScrollChanged += OnScrollViewerScrollChanged;
        }

        private static void OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = (ScrollViewer)sender;
            // The bottom is reached when the offset is at least ScrollableHeight. When the content
            // fits, ScrollableHeight is 0 and the offset is 0, so every ScrollChanged event runs
            // the command.
            if (scrollViewer.VerticalOffset < scrollViewer.ScrollableHeight)
                return;

            InvokeScrollAtBottomCommand(scrollViewer);
        }
        
        private static void OnScrollViewerUnloaded(object sender, RoutedEventArgs e)
        {
            ((ScrollViewer)sender).Unloaded -= OnScrollViewerUnloaded;
            ((ScrollViewer)sender).ScrollChanged -= OnScrollViewerScrollChanged;
            ((ScrollViewer)sender).Loaded -= OnScrollViewerLoaded;
            ((ScrollViewer)sender).Loaded += OnScrollViewerLoaded;
        }

        private static void InvokeScrollAtBottomCommand(DependencyObject scrollViewer)
        {
            var command = GetScrollAtBottomCommand(scrollViewer);
            // A null command, or one whose CanExecute(null) is false, is skipped silently.
            if (command is not { } || !command.CanExecute(null))
                return;

            command.Execute(null);
        }
    }
}
