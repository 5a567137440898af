using System.Drawing;
using Newtonsoft.Json;

namespace GarviTor.ImageProcessing.Camera
{
    /// <summary>
    /// The part of a camera image that one lens fills, in pixels: Left/Right are columns, Top/Bottom rows.
    /// </summary>
    public class SelectionArea
    {
        public SelectionArea()
        {
        }

        public SelectionArea(int left, int right, int top, int bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        [JsonProperty(PropertyName = "left")]
        public int Left { get; set; }

        [JsonProperty(PropertyName = "right")]
        public int Right { get; set; }

        [JsonProperty(PropertyName = "top")]
        public int Top { get; set; }

        [JsonProperty(PropertyName = "bottom")]
        public int Bottom { get; set; }

        /// <summary>
        /// The same area in an image that was already cropped to it, so it starts at the origin.
        /// </summary>
        [JsonIgnore]
        public SelectionArea CroppedArea => new SelectionArea(0, Right - Left, 0, Bottom - Top);

        public Rectangle ToRectangle() => new Rectangle(Left, Top, Right - Left, Bottom - Top);
    }
}
