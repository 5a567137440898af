using PointsLib.Rendering;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Imaging;
using UserInterfaceLibrary.ValueConverters;

namespace UserInterfaceLibrary.ColourMaps
{
    /// <summary>
    /// <para>A wrapper for ColourMapRenderer.</para>
    /// 
    /// <para>ColourMapRenderer uses the native Bitmap class to create the image bitmap.</para>
    /// 
    /// <para>
    /// That bitmap object is then used by WPFColourMapRenderer to update a native WPF
    /// BitmapSource object. It is the bitmap source that is required to provided the
    /// image to any ui controls.
    /// </para>
    /// </summary>
    public class WPFColourMapRenderer : INotifyPropertyChanged
    {
        /// <summary>
        /// Supplies the Bitmap that is converted. This wrapper never disposes it.
        /// </summary>
        ColourMapRenderer _colour_map_renderer;
        /// <summary>
        /// Create a Bitmap Source that can be set as the source of any wpf image ui element.
        /// </summary>
        public BitmapSource BitmapSource
        {
            // Converts lazily and caches the result until Height marks it invalid.
            get
            {
                // CreateBitmapSource is an expensive operation, only create a new one when required.
                if (!_bmp_source_valid)
                {
                    _bmp_source = BitmapToBitmapSoutceConverter.ToBitmapSource(_colour_map_renderer.Bitmap);
                }

                _bmp_source_valid = true;
                return _bmp_source;
            }
            // Set only by updateBitmap, which marks the cache valid and raises the change
            // notification for bindings.
            private set
            {
                _bmp_source = value;
                _bmp_source_valid = true;
                notifyPropertyChanged();
            }
        }

        BitmapSource _bmp_source;
        bool _bmp_source_valid;

        /// <summary>
        /// Height is in whole pixels on the renderer; the value is rounded, for example 250.6
        /// becomes 251.
        /// </summary>
        public double Height
        {
            get
            {
                return _colour_map_renderer.Height; ;
            }
            set
            {
                // NaN values are sent when using a BindingGroupName
                _colour_map_renderer.Height = !Double.IsNaN(value) ? (int)Math.Round(value) : 100;
                // Invalidating and then calling updateBitmap rebuilds the image immediately, so
                // the getter usually finds a valid cache.
                _bmp_source_valid = false;
                notifyPropertyChanged();
                updateBitmap();
            }
        }

        public ColourMapRenderer ColourMapRenderer { get => _colour_map_renderer; }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Constructs am image source renderer.
        /// </summary>
        /// <param name="colour_map_renderer">Requires an open and instatiated ColourMapRenderer</param>
        public WPFColourMapRenderer(ColourMapRenderer colour_map_renderer)
        {
            _bmp_source_valid = false;
            _colour_map_renderer = colour_map_renderer;
        }

        /// <summary>
        /// Creates a new BitmapSource object from the bitmap contained by the ColourMapRenderer object.
        /// </summary>
        void updateBitmap()
        {
            BitmapSource = BitmapToBitmapSoutceConverter.ToBitmapSource(_colour_map_renderer.Bitmap);
        }

        /// <summary>
        /// CallerMemberName fills in the name of the calling property.
        /// </summary>
        void notifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? property_name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property_name));
        }
    }
}
