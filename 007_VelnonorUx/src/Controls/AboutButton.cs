using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Velnonor.Ux.Controls
{
    /// <summary>
    /// This button is used to show information about the system
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class AboutButton : Button
    {
        /// <summary>
        /// Points the default style lookup at a style keyed by this type, so its look comes from
        /// the theme and not from Button's style.
        /// </summary>
        static AboutButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AboutButton), new FrameworkPropertyMetadata(typeof(AboutButton)));
        }
    }
}
