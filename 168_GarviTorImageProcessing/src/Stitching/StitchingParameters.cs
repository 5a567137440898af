/*
 * Holds the stitching and projection settings, with defaults for blending, panorama creation,
 * output size and the CLAHE values. The settings are saved by a generic helper to a fixed file
 * under the machine-wide application data folder.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace GarviTor.ImageProcessing.Stitching
{
    public class StitchingParameters : Utilities.FileHandling.IParametersWithLastUsedFileBase
    {

        /// <summary>
        /// Named defaults that the property initialisers below refer to.
        /// </summary>
        static class Defaults
        {
            public const BlendingType Blend = BlendingType.Enblend;
            public const bool DoPano = true;
            public const int CLAHETileSize = 25;
            public const int CLAHEBinCount = 512;
            public const double CLAHEClip = 2.5;
        }

        public StitchingParameters.CorrectionType CorrectionReferenceImage { get; set; }
        public double Exposure { get; set; }
        public BlendType BlendMethod { get; set; }
        /// <summary>
        /// The default output is 3840 by 1920, so the width is twice the height.
        /// </summary>
        public int OutputWidth { get; set; } = 3840;
        public int OutputHeight { get; set; } = 1920;
        public ProcessingType SelectedProcessing { get; set; }
        public bool UseGpu { get; set; } = true;
        public BlendingType SelectedBlending { get; set; } = Defaults.Blend;
        public bool CreatePano { get; set; } = Defaults.DoPano;

        public bool ProjectForward { get; set; }
        public bool ProjectRearward { get; set; }

        public bool ApplyAutoGamma { get; set; }

        public bool ApplyCLAHE { get; set; }

        public int CLAHETileSize { get; set; } = Defaults.CLAHETileSize;

        public int CLAHEBinCount { get; set; } = Defaults.CLAHEBinCount;

        public double CLAHEClip { get; set; } = Defaults.CLAHEClip;


        public enum CorrectionType
        {
            None,
            Forward,
            Rearward
        }

        public enum BlendType
        {
            poly3,
            spline16,
            spline36,
            sinc256,
            spline64,
            bilinear,
            nearestNeighbour,
            sinc1024
        }

        public enum BlendingType
        {
            /// <summary>
            /// Each Description attribute gives a lower-case text name for its value.
            /// </summary>
            [Description("nona")]
            Nona,
            [Description("enblend")]
            Enblend
        }

        public enum ProcessingType
        {
            Parallel,
            Serial
        }

        /// <summary>
        /// The path is rebuilt on every access from the common application data folder, so every
        /// user on the machine shares one file.
        /// </summary>
        public string LastUsedOptionsFilePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "GarviTor", "Vision Stitcher", "Last Used Stitching Parameters.xml");

        public void StoreOptions()
        {
              Utilities.FileHandling.ParametersWithLastUsedFile<StitchingParameters>.WriteOptionsFile(this);
        }

        /// <summary>
        /// MemberwiseClone copies every property value, and since none of them is a reference type,
        /// changes to the copy leave this instance unchanged.
        /// </summary>
        public StitchingParameters ShallowCopy() => (StitchingParameters)MemberwiseClone();
    }
}
