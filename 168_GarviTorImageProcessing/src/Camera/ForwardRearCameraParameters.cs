/*
 * Holds calibration and a selection area for a forward and a rearward fisheye lens, each with
 * defaults, and saves them through the last-used-options mechanism. The JsonProperty attributes
 * fix the serialized names. StoreOptions hands the whole object to the generic writer.
 * CopyFromOther overwrites all four settings from another instance.
 */
using System;
using System.IO;
using GarviTor.Utilities.FileHandling;
using Newtonsoft.Json;

namespace GarviTor.ImageProcessing.Camera
{
    public class ForwardRearCameraParameters : IParametersWithLastUsedFileBase
    {
        [JsonProperty(PropertyName = "forwardLensCalibration")]
        public LensCalibrationParameters ForwardLens { get; set; } = new LensCalibrationParameters(0, 0, -180);

        [JsonProperty(PropertyName = "rearwardLensCalibration")]
        public LensCalibrationParameters RearwardLens { get; set; } = new LensCalibrationParameters(180, 0, 0);

        [JsonProperty(PropertyName = "forwardLensSelectionArea")]
        public SelectionArea ForwardLensArea { get; set; } = new SelectionArea(0, 1920, 0, 1920);

        [JsonProperty(PropertyName = "rearwardLensSelectionArea")]
        public SelectionArea RearwardLensArea { get; set; } = new SelectionArea(0, 1920, 0, 1920);

        /// <summary>
        /// Forward is 0 and Rearward is 1. GetFisheyeXYFromPano reports through this enum which
        /// half of the panorama a point maps to.
        /// </summary>
        public enum Lens
        {
            Forward = 0,
            Rearward
        }

        #region Parameters with last used file base implementation

        /// <summary>
        /// Sits under the machine-wide common application data folder, so every user on the machine
        /// shares it.
        /// </summary>
        public string LastUsedOptionsFilePath
            => Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "GarviTor", "Vision Stitcher", "Last Used Camera Parameters.xml");

        public void StoreOptions()
        {
            ParametersWithLastUsedFile<ForwardRearCameraParameters>.WriteOptionsFile(this);
        }

        /// <summary>
        /// Assigns the four persisted properties from other. A null other throws, since its members
        /// are read directly.
        /// </summary>
        public void CopyFromOther(ForwardRearCameraParameters other)
        {
            ForwardLens = other.ForwardLens;
            RearwardLens = other.RearwardLens;
            ForwardLensArea = other.ForwardLensArea;
            RearwardLensArea = other.RearwardLensArea;
        }

        #endregion
    }
}
