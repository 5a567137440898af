/*
 * Code-behind for the colour map renderer view; its only work is loading the XAML-defined layout
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace UserInterfaceLibrary.ColourMaps.Controls
{
    /// <summary>
    /// Interaction logic for ColourMapRendererView.xaml
    /// </summary>
    public partial class ColourMapRendererView : UserControl
    {
        public ColourMapRendererView()
        {
            InitializeComponent();
        }
    }
}
