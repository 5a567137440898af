/*
 * Carries one reading of a scan arm's mode, rate, density, frame rate and point count. Its
 * nullable members can be absent, while Algorithm and PointCount default to zero.
 */
using System.Diagnostics.CodeAnalysis;

namespace GarroDex.Presentation.Server.Interfaces
{
    [ExcludeFromCodeCoverage]
    public struct ScanArmStatus
    {
        public ScanArmTextureMode? TextureMode { get; set; }

        public ScanArmTextureAlgorithm? TextureAlgorithm { get; set; }

        public ScanArmAlgorithm Algorithm { get; set; }

        public int PointCount { get; set; }

        public ScanArmRate? ScanRate { get; set; }

        public ScanArmDensity? ScanDensity { get; set; }

        public double? FramesPerSecond { get; set; }
    }
}
