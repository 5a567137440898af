/*
 * Looks up an installed image encoder by MIME type. It returns the first exact, case-sensitive
 * match, such as "image/jpeg", or null when none matches.
 */
using System.Drawing.Imaging;

namespace UtilitiesLib.Images
{
    public class Bitmaps
    {
        public static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            int j;
            ImageCodecInfo[] encoders;
            encoders = ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                {
                    return encoders[j];
                }
            }
            return null;
        }
    }
}
