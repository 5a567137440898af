/*
 * Builds the colour map selection view and sets its data context to a new SelectColourMapViewModel
 * that wraps the given colour map.
 */
using PointsLib.Rendering;
using System;
using System.Windows;
using System.Windows.Controls;

namespace UserInterfaceLibrary.ColourMaps.Controls
{
    /// <summary>
    /// Interaction logic for SelectColourMapView.xaml
    /// </summary>
    public partial class SelectColourMapView : UserControl
    {
        public SelectColourMapView(ColourMap colourMap)
        {
            // Throws on null before InitializeComponent runs, so no view is built.
            if (colourMap is null)
                throw new ArgumentNullException(nameof(colourMap));

            InitializeComponent();
            this.DataContext = new SelectColourMapViewModel(colourMap);
        }
    }
}
