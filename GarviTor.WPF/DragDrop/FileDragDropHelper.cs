using System.Windows;

namespace GarviTor.WPF.DragDrop
{
    /// <summary>
    /// Attached property that hands files dropped on an element to its data context when that is an
    /// <see cref="IFileDragDropTarget"/>: <c>dd:FileDragDropHelper.IsFileDragDropEnabled="True"</c>.
    /// </summary>
    public static class FileDragDropHelper
    {
        public static readonly DependencyProperty IsFileDragDropEnabledProperty = DependencyProperty.RegisterAttached(
            "IsFileDragDropEnabled", typeof(bool), typeof(FileDragDropHelper),
            new PropertyMetadata(false, OnIsFileDragDropEnabledChanged));

        public static bool GetIsFileDragDropEnabled(DependencyObject d) => (bool)d.GetValue(IsFileDragDropEnabledProperty);
        public static void SetIsFileDragDropEnabled(DependencyObject d, bool value) => d.SetValue(IsFileDragDropEnabledProperty, value);

        private static void OnIsFileDragDropEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not UIElement element)
                return;
            element.Drop -= OnDrop;
            element.AllowDrop = (bool)e.NewValue;
            if ((bool)e.NewValue)
                element.Drop += OnDrop;
        }

        private static void OnDrop(object sender, DragEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is IFileDragDropTarget target &&
                e.Data.GetData(DataFormats.FileDrop) is string[] files)
                target.OnFileDrop(sender, files);
        }
    }
}
