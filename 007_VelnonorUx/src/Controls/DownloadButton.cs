/*
 * A button subtype whose static constructor sets the default style key to its own type, so a theme
 * can style it apart from Button.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Velnonor.Ux.Controls
{
    [ExcludeFromCodeCoverage]
    public class DownloadButton : Button
    {
        static DownloadButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DownloadButton), new FrameworkPropertyMetadata(typeof(DownloadButton)));
        }
    }
}
