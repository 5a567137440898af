using System;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.DataModels.Probe
{
    /// <summary>
    /// Base for probe data shown and edited in the tool. Subclasses must implement Clone by
    /// creating their own type and calling CloneData, so each level copies its own fields.
    /// </summary>
    public abstract class ProbeBaseModel : ICloneable
    {
        // Properties
        public ProbeType Type { get; set; }
        public string SerialNumber { get; set; }
        public int? ProbeId { get; set; }

        /// <summary>
        /// Gets or sets the original name that was set on the arm.
        /// </summary>
        /// <value>The original name.</value>
        public string OriginalName { get; set; }

        public string Name { get; set; }
        public double CompensationTemperature { get; set; }
        public DateTime CompensationDate { get; set; }
        public double CompensationTwoSigma { get; set; }
        public double DimensionX { get; set; } 
        public double DimensionY { get; set; } 
        public double DimensionZ { get; set; } 

        public double MaxError { get; set; }
        public double ExpansionCoefficient { get; set; }
        public bool IsEditable { get; set; }
        public bool IsProbeActive { get; set; }
        public bool IsConnected { get; set; }
        public bool IsCalibrated { get; set; }
        public bool IsMyProbe { get; set; }
        public bool IsCustomizableIProbe { get; set; }
        /// <summary>
        /// Gets or sets <see langword="true"/> if this probe has just loaded a new image, <see langword="false"/> otherwise.
        /// </summary>
        /// <value><see langword="true"/> if this probe has just loaded a new image; otherwise, <see langword="false"/>.</value>
        public bool NewCustomImageLoaded { get; set; }

        /// <summary>
        /// Gets or sets the id of the custom image.
        /// </summary>
        /// <value>Id of the custom image.</value>
        public string CustomImageId { get; set; }

        public ProbeCalibrationInfoModel[] LatestCalibrations { get; set; }
        public ProbeSeat Seat { get; set; }

        // Methods

        public virtual bool CopyData(ProbeBaseModel probe)
        {
            // The copy starts as a new, unsaved probe: no id and no names, so it cannot be
            // mistaken for the source probe on the arm.
            probe.ProbeId = null;
            probe.OriginalName = string.Empty;
            probe.Name = string.Empty;
            probe.Type = Type;
            probe.CustomImageId = CustomImageId;
            probe.IsMyProbe = IsMyProbe;

            // Enable this to be editable (and thus have the dialog be
            // filled with this probe's data)
            probe.IsEditable = true;

            // Empty by default, so a trigger probe or a probe with no type never inherits
            // calibration history from the source.
            probe.LatestCalibrations = new ProbeCalibrationInfoModel[0];
            if ((probe.Type != ProbeType.None) &&
                 (probe.Type != ProbeType.TriggerProbe))
                 {
                // The array is cloned, but its elements are shared with the source, since
                // Array.Clone is shallow. A null source still gives an empty array, never null.
                probe.LatestCalibrations = LatestCalibrations != null
                    ? (ProbeCalibrationInfoModel[])LatestCalibrations.Clone()
                    : new ProbeCalibrationInfoModel[0];
            }

            // The base always returns true. Only subclasses can refuse a target of the wrong type.
            return true;
        }

        /// <summary>
        /// Full copy, identity included, unlike CopyData. NewCustomImageLoaded is not copied, so a
        /// clone starts with it false.
        /// </summary>
        protected virtual void CloneData(ProbeBaseModel probe)
        {
            probe.Type = Type;
            probe.SerialNumber = SerialNumber;
            probe.ProbeId = ProbeId;
            probe.OriginalName = OriginalName;
            probe.Name = Name;
            probe.CompensationTemperature = CompensationTemperature;
            probe.CompensationDate = CompensationDate;
            probe.CompensationTwoSigma = CompensationTwoSigma;
            probe.DimensionX = DimensionX;
            probe.DimensionY = DimensionY;
            probe.DimensionZ = DimensionZ;
            probe.MaxError = MaxError;
            probe.ExpansionCoefficient = ExpansionCoefficient;
            probe.IsEditable = IsEditable;
            probe.IsProbeActive = IsProbeActive;
            probe.IsConnected = IsConnected;
            probe.IsCalibrated = IsCalibrated;
            probe.IsMyProbe = IsMyProbe;
            probe.IsCustomizableIProbe = IsCustomizableIProbe;
            probe.CustomImageId = CustomImageId;
            // Never leaves LatestCalibrations null on the clone, even when the source's is null.
            probe.LatestCalibrations = LatestCalibrations != null
                ? (ProbeCalibrationInfoModel[])LatestCalibrations.Clone()
                : new ProbeCalibrationInfoModel[0];
            probe.Seat = Seat;
        }

        public abstract object Clone();
    }
}
