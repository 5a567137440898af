using System.Collections.Generic;

using GarviTor.WPF;
using GarviTor.WPF.MVVMComponents;
using GarviTor.Utilities.Collections;

using static System.Environment;
using static System.Windows.Media.Colors;
using static System.Windows.Media.ColorConverter;
using static GarviTor.WPF.CanvasUtilities;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Vision.CameraCalibrator.ViewModels
{
    /// <summary>
    /// Plots picked points on pano images of forward and rearward lenses
    /// </summary>
    public class LensScatterViewModel : ViewModel
    {
        #region Shared settings
        /// <summary>
        /// Fish eye diameter. This is equal to height of each image on the pano (forwards or backwards)
        /// </summary>
        private const int s_FisheyeDiameter = 1920;

        /// <summary>
        /// Margin of panorama image
        /// </summary>
        private const int s_Margin = 20;

        /// <summary>
        /// Pano border width
        /// </summary>
        private const int s_BorderWidth = 5;
        #endregion Shared settings

        #region Properties
        /// <summary>
        /// Gets panorama image canvas
        /// </summary>
        public Canvas PanoImage
        {
            // The same Canvas instance is kept for the life of the view model; PlotPoints rebuilds
            // its children rather than replacing it.
            get => m_PanoImage;
            private set
            {
                m_PanoImage = value;
                NotifyPropertyChanged(nameof(PanoImage));
            }
        }
        #endregion Properties

        #region Fields
        /// <summary>
        /// Field for <see cref="PanoImage"/>
        /// </summary>
        private Canvas m_PanoImage;

        /// <summary>
        /// Colour of panorama border
        /// </summary>
        private SolidColorBrush s_BorderColour = new SolidColorBrush(White);

        /// <summary>
        /// Cross colour for pick plots
        /// </summary>
        private SolidColorBrush s_CrossColour = new SolidColorBrush(White);

        /// <summary>
        /// Colour for rearward lens, at 100% as we will use opacity to control depth of colour
        /// </summary>
        private readonly SolidColorBrush s_RearwardLensColour = new SolidColorBrush((Color)ConvertFromString("#8592AD"));

        /// <summary>
        /// Colour for forward left lens, at 100% as we will use opacity to control depth of colour
        /// </summary>
        private readonly SolidColorBrush s_ForwardLensLeftColour = new SolidColorBrush((Color)ConvertFromString("#525F7A"));

        /// <summary>
        /// Colour for forward right lens, at 100% as we will use opacity to control depth of colour
        /// </summary>
        private readonly SolidColorBrush s_ForwardLensRightColour = new SolidColorBrush((Color)ConvertFromString("#363C4D"));

        /// <summary>
        /// Brush thickness for crosses
        /// </summary>
        private double s_CrossBrushThickness = 10;

        /// <summary>
        /// Length of cross arms in world coordinates
        /// </summary>
        private double s_CrossLength = 30;
        #endregion Fields

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="informationSettings">InformationSettings for output</param>
        public LensScatterViewModel(InformationSettings informationSettings)
        {
            // Add information text
            informationSettings.InformationText = string.Join(NewLine,
                "The plot shows the distribution of the picked points on the camera lenses.",
                "Points should cover as much of the lenses as possible.");

            // Instantiate pano
            m_PanoImage = new Canvas
            {
                Height = s_FisheyeDiameter + 2 * s_Margin,
                Width = 2 * s_FisheyeDiameter + 2 * s_Margin,
            };

            // Add canvas-based control to the canvas images, with border
            DrawBorder();
            // Border goes in before the blocks; on a Canvas with equal ZIndex later children draw
            // on top, so the blocks cover the inner half of the border stroke.
            AddColourBlocks();
        } 
        #endregion Constructor

        #region Plot points
        /// <summary>
        /// Plots the selected points on the pano
        /// </summary>
        /// <param name="selectedPoints">The selected points</param>
        public void PlotPoints(IEnumerable<Point> selectedPoints)
        {
            // Clear all but border
            PanoImage.Children.Clear();
            // Clearing removes the border and blocks too, so both are redrawn in the same order
            // before any cross is added, keeping crosses on top.
            DrawBorder();
            // Omitting this call would leave crosses on a blank background, since the blocks were
            // cleared with everything else.
            AddColourBlocks();

            // Check for no selections
            if (selectedPoints.IsNullOrEmpty())
                return;

            // Populate
            foreach (var point in selectedPoints)
                AddCrossToCanvas(PanoImage, point, s_CrossLength, s_CrossColour, s_CrossBrushThickness, s_Margin, s_Margin);
        }

        /// <summary>
        /// Draws border for pano
        /// </summary>
        private void DrawBorder()
        {
            // Outer size is the image area plus one border width on each side, e.g. 3840+10 by
            // 1920+10. Placed at margin minus border width, the 5-pixel stroke sits exactly around
            // the image area.
            var border = new Rectangle
            {
                Stroke = s_BorderColour,
                StrokeThickness = s_BorderWidth,
                Height = s_FisheyeDiameter + 2 * s_BorderWidth,
                Width = 2 * s_FisheyeDiameter + 2 * s_BorderWidth,
            };
            PanoImage.Children.Add(border);
            Canvas.SetLeft(border, s_Margin - s_BorderWidth);
            Canvas.SetTop(border, s_Margin - s_BorderWidth);
        }

        /// <summary>
        /// Adds to pano a block for each half lens
        /// </summary>
        private void AddColourBlocks()
        {
            // Offsets cut the 3840-wide image into four 960-wide quarters: rearward at 0 and 2880,
            // forward left at 960, forward right at 1920. The rear lens therefore appears split
            // across both ends of the pano.
            AddHalfLensColourBlock(s_RearwardLensColour, 3 * s_FisheyeDiameter / 2);
            AddHalfLensColourBlock(s_RearwardLensColour, 0);
            AddHalfLensColourBlock(s_ForwardLensLeftColour, s_FisheyeDiameter / 2);
            AddHalfLensColourBlock(s_ForwardLensRightColour, s_FisheyeDiameter);
        }

        /// <summary>
        /// Adds a block to half a lens
        /// </summary>
        /// <param name="fillColour">Fill colour of rectangle block</param>
        /// <param name="offestOnPano">Offset on pano</param>
        private void AddHalfLensColourBlock(SolidColorBrush fillColour, double offestOnPano)
        {
            // s_FisheyeDiameter / 2 is integer division; with 1920 it gives 960 exactly, but an
            // odd diameter would drop one pixel per block.
            var block = new Rectangle
            {
                Height = s_FisheyeDiameter,
                Width = s_FisheyeDiameter / 2,
                Fill = fillColour,
            };
            PanoImage.Children.Add(block);
            // Offsets are measured from the image area, so the margin is added here; crosses in
            // PlotPoints are shifted by the same margin so both share one frame.
            Canvas.SetLeft(block, s_Margin + offestOnPano);
            Canvas.SetTop(block, s_Margin);
        }
        #endregion Plot points
    } 
}
