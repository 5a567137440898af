/*
 * WPF value converters for bindings: alarm levels to tint colours, GDI+ bitmaps to and from WPF
 * bitmap sources, booleans to visibility in hidden and inverted forms, and an equality test for
 * multi-bindings. Three of the visibility converters wrap the framework's
 * BooleanToVisibilityConverter and remap its Visible and Collapsed results. Anything that
 * converter treats as false, non-boolean input included, therefore takes the false branch here
 * too.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using Color = System.Windows.Media.Color;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace UserInterfaceLibrary.ValueConverters
{
    public class AlarmLevelToColourConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed byte, since a boxed int cannot be unboxed to byte and
            // throws. Level 0 gives green and level 1 gives red, both at alpha 80 of 255 so the
            // content underneath shows through.
            switch ((byte)value)
            {
                case 0:
                    return Color.FromArgb(80,0, 255, 0);
                case 1:
                    return Color.FromArgb(80,255, 0, 0);
                default:
                    return Colors.Transparent;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the red channel is inspected: a full red channel maps back to 1 and any other
            // value to 0.
            return ((Color) value).R == 255 ? 1 : 0;
        }
    }
    
    public class BitmapToBitmapSoutceConverter : IValueConverter
    {
        /// <summary>
        /// Frees the GDI bitmap handle that GetHbitmap allocates.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            Bitmap bitmap = (Bitmap)value;
            if (bitmap != null)
            {
                return ToBitmapSource(bitmap);
            }
            else { return null; }
        }

        /// <summary>
        /// GetHbitmap allocates a GDI handle on every conversion, which is deleted once the source
        /// has been created.
        /// </summary>
        internal static BitmapSource ToBitmapSource(Bitmap bitmap)
        {
            IntPtr hBitmap = bitmap.GetHbitmap();
            try
            {
                // Int32Rect.Empty takes the whole bitmap.
                return Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap, IntPtr.Zero, Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
            }
            finally { DeleteObject(hBitmap); }
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            // Builds a premultiplied 32-bit ARGB bitmap of the source's pixel size and copies the
            // pixels straight into its locked buffer.
            BitmapSource source = (BitmapSource)value;
            if (source != null)
            {
                Bitmap bitmap = new System.Drawing.Bitmap(source.PixelWidth, source.PixelHeight, PixelFormat.Format32bppPArgb);
                BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, bitmap.Size), ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb);
                // CopyPixels does not convert formats, so the source is expected to use 32 bits
                // per pixel, which makes its rows fit this buffer's stride.
                source.CopyPixels(Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
                // The bitmap is unlocked before it is returned so that callers can use it.
                bitmap.UnlockBits(data);
                return bitmap;
            }
            else { return null; }
        }
    }
    
    public class BooleanToHiddenVisibilityConverter : IValueConverter
    {
        private BooleanToVisibilityConverter m_Converter = new BooleanToVisibilityConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var converted = m_Converter.Convert(value, targetType, parameter, culture) as Nullable<Visibility>;
            // Hidden, unlike Collapsed, keeps the element's layout space; true stays Visible.
            return (converted == Visibility.Collapsed) ? Visibility.Hidden : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // The framework converter returns true only for Visible, so Hidden converts back to
            // false.
            return m_Converter.ConvertBack(value, targetType, parameter, culture) as Nullable<Boolean>;
        }
    }
    
    public class InverseBooleanToVisibilityConverter : IValueConverter
    {
        private BooleanToVisibilityConverter _converter = new BooleanToVisibilityConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var converted = _converter.Convert(value, targetType, parameter, culture) as Nullable<Visibility>;
            // True becomes Collapsed; false, null or a non-boolean value becomes Visible.
            return (converted == Visibility.Collapsed) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var converted = _converter.ConvertBack(value, targetType, parameter, culture) as Nullable<Boolean>;
            // Visible maps back to false and any other value to true.
            return converted == true ? false : true;
        }
    }

    public class InverseVisibilityToBooleanConverter : IValueConverter
    {
        private BooleanToVisibilityConverter _converter = new BooleanToVisibilityConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Mirrors the inverse converter above: Visible converts to false and other values to
            // true, while ConvertBack turns true into Collapsed.
            var converted = _converter.ConvertBack(value, targetType, parameter, culture) as Nullable<Boolean>;
            return converted == true ? false : true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var converted = _converter.Convert(value, targetType, parameter, culture) as Nullable<Visibility>;
            return (converted == Visibility.Collapsed) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
    
    public class MultiValueEqualityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // True when every element equals the first one, or when all of them are null. For
            // example, {3, 3} gives true and {null, null} gives true, while {3, null} and {null,
            // 3} give false, because a null element always fails the first test. A null array
            // gives false and an empty array gives true.
            return (values?.All(o => o?.Equals(values[0]) ?? false) ?? false) || (values?.All(o => o == null) ?? false);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: a binding that writes a value back gets NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
