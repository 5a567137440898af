// Stand-in for OxyPlot.Wpf (not served): the XAML plot control with its Annotations collection and
// the ellipse annotation, under the "http://oxyplot.org/wpf" XML namespace. It renders nothing.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    public abstract class Annotation : FrameworkElement
    {
    }

    public class EllipseAnnotation : Annotation
    {
    }

    [ContentProperty(nameof(Series))]
    public class Plot : Control
    {
        public Collection<Annotation> Annotations { get; } = new ObservableCollection<Annotation>();

        public Collection<FrameworkElement> Series { get; } = new ObservableCollection<FrameworkElement>();
    }
}
