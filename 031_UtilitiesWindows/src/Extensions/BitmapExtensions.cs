/*
 * Converts images between System.Drawing bitmaps and WPF bitmap sources by encoding them as BMP
 * into a memory stream and decoding that stream on the other side. Each method disposes its stream
 * before returning, so the results must not depend on it afterwards.
 */
using System.IO;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Drawing = System.Drawing;
using Imaging = System.Drawing.Imaging;
namespace UtilitiesWindows.Extensions
{
    public static class BitmapExtensions
    {
        public static BitmapImage BitmapToImageSource(this Drawing.Bitmap bitmap)
        {
            using Drawing.Bitmap bitmapPayload = new(bitmap);
            using (var memory = new System.IO.MemoryStream())
            {
                bitmapPayload.Save(memory, Imaging.ImageFormat.Bmp);
                memory.Position = 0;
                var bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                // OnLoad decodes the whole stream during EndInit, which lets the image outlive the
                // memory stream disposed on return.
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();
                return bitmapimage;
            }
        }
        public static Drawing.Bitmap ToWinFormsBitmap(this BitmapSource bitmapsource)
        {
            using (var stream = new MemoryStream())
            {
                BmpBitmapEncoder encoder = new();
                encoder.Frames.Add(BitmapFrame.Create(bitmapsource));
                encoder.Save(stream);

                using (var bitmap = new Drawing.Bitmap(stream))
                {
                    // Copying detaches the result from the stream, since a bitmap built from a
                    // stream needs that stream to stay open.
                    return new Drawing.Bitmap(bitmap);
                }
            }
        }
        public static BitmapSource ToWpfBitmap(this Drawing.Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, Imaging.ImageFormat.Bmp);

                stream.Position = 0;
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = stream;
                bitmapImage.EndInit();
                // Freezing makes the image read-only and usable from threads other than the one
                // that created it.
                bitmapImage.Freeze();

                return bitmapImage;
            }
        }
    }
}
