/*
 * Sizes the center and side tracks of the level grid on each resize, keeping them in the fixed
 * 271:41 proportion within the smaller dimension.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarroDex.Presentation.Views.Arm
{
    /// <summary>
    /// Interaction logic for DiagnosticLevelView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class DiagnosticLevelView
    {
        private double _centerLevelSize = 271;
        private double _sideLevelSize = 41;
        public DiagnosticLevelView()
        {
            InitializeComponent();
        }

        private void FrameworkElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var padding = CenterLevelGrid.Margin.Left;

            // Four paddings come off here because each track below adds two back, so center plus
            // side always equals the smaller dimension.
            var size = Math.Min(e.NewSize.Width, e.NewSize.Height) - padding * 4;

            var workingHeight = _centerLevelSize + _sideLevelSize;

            var ratio = size / workingHeight;

            // Example: 400×300 with padding 10 gives size 260 and ratio 260/312 ≈ 0.833, so center
            // ≈ 245.8 and side ≈ 54.2, which sum to 300.
            var centerSize = ratio * _centerLevelSize + padding * 2;
            var sideSize = ratio * _sideLevelSize + padding * 2;

            // The grid must have at least three rows and columns, with the center in row 1 and
            // column 2.
            MainLevelGrid.RowDefinitions[1].Height = new GridLength(centerSize);
            MainLevelGrid.ColumnDefinitions[2].Width = new GridLength(centerSize);

            MainLevelGrid.RowDefinitions[2].Height = new GridLength(sideSize);
            MainLevelGrid.ColumnDefinitions[1].Width = new GridLength(sideSize);
        }
    }
}
