/*
 * Holds every option ColouriseProcessor reads: file paths, mask name, mode flags, and tuning
 * values, most with defaults.
 */
using Colourisation.ColourAccumulators;

namespace GarviTor.Tools.Colourise.Common {
    public class ColouriserProcessorSettings {
        public string PointcloudFileInPath { get; set; }
        public string PointcloudFileOutPath { get; set; }
        public string VisionFileInPath { get; set; }
        public string CameraCalibrationFilePath { get; set; }
        public string MaskName { get; set; }
        public bool RemoveUncolouredPoints { get; set; }
        public bool Verbosity { get; set; }
        public bool DebugMode { get; set; }
        public bool TemporalFiltering { get; set; }
        /// <summary>
        /// Null means no threshold is passed on; when set, zero or negative values fail validation.
        /// </summary>
        public double? ColourWeightingThreshold { get; set; }
        /// <summary>
        /// Given in metres, as the progress message reports; applies to both colouriser types.
        /// </summary>
        public double MaxRange { get; set; } = 30;
        public int WidthResolution { get; set; } = 1800;
        public double MaxDepth { get; set; } = 5;
        public double Depth { get; set; } = 0.01;
        public double ClusterRadius { get; set; } = 0.02;
        /// <summary>
        /// 1 runs images one after another; only the spatial colouriser uses this.
        /// </summary>
        public int ParallelProcessing { get; set; } = 1;
        public ColourAveragingMethod AveragingMethod { get; set; }
    }
}
