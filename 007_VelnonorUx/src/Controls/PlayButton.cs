using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Velnonor.Ux.Controls
{
    /// <summary>Follow steps 1a or 1b and then 2 to use this custom control in a XAML file.</summary>
    ///
    /// <example>Step 1a) Using this custom control in a XAML file that exists in the current project.
    /// Add this XmlNamespace attribute to the root element of the markup file where it is
    /// to be used:
    ///
    /// <code>xmlns:MyNamespace="clr-namespace:Velnonor.Ux.Controls"</code>
    ///
    ///
    /// Step 1b) Using this custom control in a XAML file that exists in a different project.
    /// Add this XmlNamespace attribute to the root element of the markup file where it is
    /// to be used:
    ///
    /// <code>xmlns:MyNamespace="clr-namespace:Velnonor.Ux.Controls;assembly=GarroDex.Presentation.External"</code>
    ///
    /// You will also need to add a project reference from the project where the XAML file lives
    /// to this project and Rebuild to avoid compilation errors:
    ///
    /// Right click on the target project in the Solution Explorer and
    /// "Add Reference"->"Projects"->[Select this project]
    ///
    /// Step 2)
    /// Go ahead and use your control in the XAML file.
    ///
    /// <code><MyNamespace:PlayButton /></code>
    /// </example>
    [ExcludeFromCodeCoverage]
    public class PlayButton : Button
    {
        /// <summary>
        /// Makes WPF look up the default style keyed by PlayButton, usually from
        /// Themes/Generic.xaml, instead of the plain Button style. Without a style for this key,
        /// the control has no template and shows nothing. Behaviour is the same as Button, so all
        /// appearance comes from that style.
        /// </summary>
        static PlayButton() => DefaultStyleKeyProperty.OverrideMetadata(typeof(PlayButton), new FrameworkPropertyMetadata(typeof(PlayButton)));
    }
}
