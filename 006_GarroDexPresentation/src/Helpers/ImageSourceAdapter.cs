/*
 * Holds a WriteableBitmap and its pixel size, and copies raw frame bytes into it on the bitmap's
 * dispatcher thread. UpdateImageSourceSize replaces the bitmap without notification, so a view
 * that read ImageSource before a resize keeps showing the old bitmap. After Dispose, ImageSource
 * is null and UpdateImage does nothing.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GarroDex.Presentation.Helpers
{
    /// <summary>
    /// A bitmap the preview image frames are written into; views show its ImageSource.
    /// </summary>
    public sealed class ImageSourceAdapter : IDisposable
    {
        private readonly double _dpiX;
        private readonly double _dpiY;
        private readonly PixelFormat _pixelFormat;
        private WriteableBitmap _bitmap;

        public ImageSourceAdapter(int widthInPixels, int heightInPixels, double dpiX, double dpiY, PixelFormat pixelFormat)
        {
            _dpiX = dpiX;
            _dpiY = dpiY;
            _pixelFormat = pixelFormat;
            UpdateImageSourceSize(widthInPixels, heightInPixels);
        }

        public int WidthInPixels { get; private set; }

        public int HeightInPixels { get; private set; }

        public ImageSource ImageSource => _bitmap;

        /// <summary>
        /// Starts a new, blank bitmap of this size.
        /// </summary>
        public void UpdateImageSourceSize(int widthInPixels, int heightInPixels)
        {
            WidthInPixels = widthInPixels;
            HeightInPixels = heightInPixels;
            // The previous bitmap and its pixels are dropped, not copied.
            _bitmap = new WriteableBitmap(widthInPixels, heightInPixels, _dpiX, _dpiY, _pixelFormat, null);
        }

        /// <summary>
        /// Writes one frame, row after row, into the bitmap.
        /// </summary>
        public void UpdateImage(byte[] imageArray)
        {
            // The local copy keeps the null check and the write on the same bitmap if the field is
            // replaced meanwhile.
            var bitmap = _bitmap;
            if (bitmap == null || imageArray == null)
            {
                return;
            }

            // Bits per row rounded up to whole bytes, e.g. 640 pixels at 24 bits per pixel gives
            // (15360 + 7) / 8 = 1920 bytes.
            var stride = (WidthInPixels * _pixelFormat.BitsPerPixel + 7) / 8;
            // Invoke blocks the caller until the write has run on the thread that owns the bitmap;
            // the array must hold at least stride × HeightInPixels bytes.
            bitmap.Dispatcher.Invoke(() =>
                bitmap.WritePixels(new Int32Rect(0, 0, WidthInPixels, HeightInPixels), imageArray, stride, 0));
        }

        public void Dispose()
        {
            _bitmap = null;
        }
    }
}
