using System;

namespace GarroDex.Presentation.Interfaces
{
    /// <summary>
    /// Behaviors a Port Selector supports to translate arm X Y coordinates to real X Y coordinates for the model.
    /// </summary>
    [Flags]
    public enum FlipAxisMode
    {
        /// <summary>
        /// Flags: values are powers of two so modes combine, e.g. FlipVertical | SwapHorzVert is 5.
        /// </summary>
        None = 0,
        FlipVertical = 1,
        FlipHorizontal = 2,
        SwapHorzVert = 4
    }
}
