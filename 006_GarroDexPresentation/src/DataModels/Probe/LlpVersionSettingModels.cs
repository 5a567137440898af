/*
 * Defines six version-specific laser-line probe setting models, V1 to V6, each adding threshold,
 * scan or filter fields to the base setting. Every class follows one pattern. Equals compares its
 * own fields and then the base fields. CreateEmptyModel returns a fresh model of the same version
 * with an empty Name. CloneData copies only onto a target of the exact same version and chains to
 * the base with the copyEverything flag. Clone makes a new instance and copies all fields into it.
 * V2, V3 and V4 carry identical fields, while V5 and V6 ignore a filter value in comparisons when
 * that filter is off.
 */
using System;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.DataModels.Probe
{
    /// <summary>
    /// V1 carries only the three thresholds, with no scan rate or density.
    /// </summary>
    public class LlpV1SettingModel : LlpBaseSettingModel
    {
        public int NoiseThreshold { get; set; }
        public int WidthThreshold { get; set; }
        public int PeakThreshold { get; set; }

        public override bool Equals(object obj)
        {
            // Any other type, including another version with the same values, is unequal, so a V1
            // never equals a V2.
            if (!(obj is LlpV1SettingModel))
                return false;

            LlpV1SettingModel other = (LlpV1SettingModel) obj;

            return NoiseThreshold == other.NoiseThreshold
                   && WidthThreshold == other.WidthThreshold
                   && PeakThreshold == other.PeakThreshold
                   && base.Equals(obj);
        }

        public override LlpBaseSettingModel CreateEmptyModel()
        {
            // Name is set to an empty string rather than left null; every other field stays at its
            // default, with Id at -1.
            return new LlpV1SettingModel {Name = String.Empty};
        }

        protected override bool CloneData(LlpBaseSettingModel probeSetting, bool copyEverything = true)
        {
            // Returns false and copies nothing when the target is another version; the base
            // CopyData passes that false on to its caller.
            if(!(probeSetting is LlpV1SettingModel probeV1Setting))
                return false;

            // The base runs first; copyEverything decides whether names and the custom and current
            // flags are copied as well.
            base.CloneData(probeV1Setting, copyEverything);

            probeV1Setting.NoiseThreshold = NoiseThreshold;
            probeV1Setting.WidthThreshold = WidthThreshold;
            probeV1Setting.PeakThreshold = PeakThreshold;

            return true;
        }

        public override object Clone()
        {
            var cloneModel=  new LlpV1SettingModel();
            // Uses the default copyEverything of true, so the clone also gets Name, OriginalName
            // and both flags.
            CloneData(cloneModel);
            return cloneModel;
        }
    }

    /// <summary>
    /// V2 adds scan rate and scan density ids to the V1 thresholds.
    /// </summary>
    public class LlpV2SettingModel : LlpBaseSettingModel
    {
        public LlpScanRates ScanRatesId { get; set; }
        public LlpScanDensities ScanDensityId { get; set; }
        public int NoiseThreshold { get; set; }
        public int WidthThreshold { get; set; }
        public int PeakThreshold { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is LlpV2SettingModel))
                return false;

            LlpV2SettingModel other = (LlpV2SettingModel) obj;

            return ScanRatesId == other.ScanRatesId
                   && ScanDensityId == other.ScanDensityId
                   && NoiseThreshold == other.NoiseThreshold
                   && WidthThreshold == other.WidthThreshold
                   && PeakThreshold == other.PeakThreshold
                   && base.Equals(obj);
        }

        public override LlpBaseSettingModel CreateEmptyModel()
        {
            return new LlpV2SettingModel {Name = String.Empty};
        }

        protected override bool CloneData(LlpBaseSettingModel probeSetting, bool copyEverything = true)
        {
            if (!(probeSetting is LlpV2SettingModel probeV1Setting))
                return false;

            base.CloneData(probeV1Setting, copyEverything);

            probeV1Setting.ScanRatesId = ScanRatesId;
            probeV1Setting.ScanDensityId = ScanDensityId;
            probeV1Setting.NoiseThreshold = NoiseThreshold;
            probeV1Setting.WidthThreshold = WidthThreshold;
            probeV1Setting.PeakThreshold = PeakThreshold;

            return true;
        }

        public override object Clone()
        {
            var cloneModel = new LlpV2SettingModel();
            CloneData(cloneModel);
            return cloneModel;
        }
    }

    /// <summary>
    /// Same fields and behaviour as V2, kept as a separate type so that equality and copying only
    /// match other V3 settings.
    /// </summary>
    public class LlpV3SettingModel : LlpBaseSettingModel
    {
        public LlpScanRates ScanRatesId { get; set; }
        public LlpScanDensities ScanDensityId { get; set; }
        public int NoiseThreshold { get; set; }
        public int WidthThreshold { get; set; }
        public int PeakThreshold { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is LlpV3SettingModel))
                return false;

            LlpV3SettingModel other = (LlpV3SettingModel) obj;

            return ScanRatesId == other.ScanRatesId
                   && ScanDensityId == other.ScanDensityId
                   && NoiseThreshold == other.NoiseThreshold
                   && WidthThreshold == other.WidthThreshold
                   && PeakThreshold == other.PeakThreshold
                   && base.Equals(obj);
        }

        public override LlpBaseSettingModel CreateEmptyModel()
        {
            return new LlpV3SettingModel {Name = String.Empty};
        }

        protected override bool CloneData(LlpBaseSettingModel probeSetting, bool copyEverything = true)
        {
            if (!(probeSetting is LlpV3SettingModel probeV1Setting))
                return false;

            base.CloneData(probeV1Setting, copyEverything);

            probeV1Setting.ScanRatesId = ScanRatesId;
            probeV1Setting.ScanDensityId = ScanDensityId;
            probeV1Setting.NoiseThreshold = NoiseThreshold;
            probeV1Setting.WidthThreshold = WidthThreshold;
            probeV1Setting.PeakThreshold = PeakThreshold;

            return true;
        }

        public override object Clone()
        {
            var cloneModel = new LlpV3SettingModel();
            CloneData(cloneModel);
            return cloneModel;
        }
    }

    /// <summary>
    /// Same fields and behaviour as V2 and V3, matching only other V4 settings.
    /// </summary>
    public class LlpV4SettingModel : LlpBaseSettingModel
    {
        public LlpScanRates ScanRatesId { get; set; }
        public LlpScanDensities ScanDensityId { get; set; }
        public int NoiseThreshold { get; set; }
        public int WidthThreshold { get; set; }
        public int PeakThreshold { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is LlpV4SettingModel))
                return false;

            LlpV4SettingModel other = (LlpV4SettingModel) obj;

            return ScanRatesId == other.ScanRatesId
                   && ScanDensityId == other.ScanDensityId
                   && NoiseThreshold == other.NoiseThreshold
                   && WidthThreshold == other.WidthThreshold
                   && PeakThreshold == other.PeakThreshold
                   && base.Equals(obj);
        }

        public override LlpBaseSettingModel CreateEmptyModel()
        {
            return new LlpV4SettingModel {Name = String.Empty};
        }

        protected override bool CloneData(LlpBaseSettingModel probeSetting, bool copyEverything = true)
        {
            if (!(probeSetting is LlpV4SettingModel probeV1Setting))
                return false;

            base.CloneData(probeV1Setting, copyEverything);

            probeV1Setting.ScanRatesId = ScanRatesId;
            probeV1Setting.ScanDensityId = ScanDensityId;
            probeV1Setting.NoiseThreshold = NoiseThreshold;
            probeV1Setting.WidthThreshold = WidthThreshold;
            probeV1Setting.PeakThreshold = PeakThreshold;

            return true;
        }

        public override object Clone()
        {
            var cloneModel = new LlpV4SettingModel();
            CloneData(cloneModel);
            return cloneModel;
        }
    }

    /// <summary>
    /// V5 adds laser intensity and a reflection filter with its own value to the V2 fields.
    /// </summary>
    public class LlpV5SettingModel : LlpBaseSettingModel
    {
        public LlpScanRates ScanRatesId { get; set; }
        public LlpScanDensities ScanDensityId { get; set; }
        public int NoiseThreshold { get; set; }
        public int LaserIntensity { get; set; }
        public int WidthThreshold { get; set; }
        public int PeakThreshold { get; set; }
        public bool ReflectionFilter { get; set; }
        public int ReflectionFilterValue { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is LlpV5SettingModel))
                return false;

            LlpV5SettingModel other = (LlpV5SettingModel) obj;

            return ScanRatesId == other.ScanRatesId
                   && ScanDensityId == other.ScanDensityId
                   && NoiseThreshold == other.NoiseThreshold
                   && LaserIntensity == other.LaserIntensity
                   && WidthThreshold == other.WidthThreshold
                   && PeakThreshold == other.PeakThreshold
                   && ReflectionFilter == other.ReflectionFilter
                   && (!ReflectionFilter || ReflectionFilterValue == other.ReflectionFilterValue)
                   && base.Equals(obj);
        }

        public override LlpBaseSettingModel CreateEmptyModel()
        {
            return new LlpV5SettingModel {Name = String.Empty};
        }

        protected override bool CloneData(LlpBaseSettingModel probeSetting, bool copyEverything = true)
        {
            if(!(probeSetting is LlpV5SettingModel  probeV5Setting))
                return false;

            base.CloneData(probeV5Setting, copyEverything);

            probeV5Setting.ScanRatesId = ScanRatesId;
            probeV5Setting.ScanDensityId = ScanDensityId;
            probeV5Setting.NoiseThreshold = NoiseThreshold;
            probeV5Setting.LaserIntensity = LaserIntensity;
            probeV5Setting.WidthThreshold = WidthThreshold;
            probeV5Setting.PeakThreshold = PeakThreshold;
            probeV5Setting.ReflectionFilter = ReflectionFilter;
            // The value is copied even when the filter is off, so a clone keeps it although Equals
            // would ignore it.
            probeV5Setting.ReflectionFilterValue = ReflectionFilterValue;

            return true;
        }

        public override object Clone()
        {
            var cloneModel = new LlpV5SettingModel();
            CloneData(cloneModel);
            return cloneModel;
        }
    }

    /// <summary>
    /// V6 drops the three thresholds and adds movement, reflection and angular filters, high
    /// density, a maximum scan rate and a dark-and-shiny mode.
    /// </summary>
    public class LlpV6SettingModel : LlpBaseSettingModel
    {
        public LlpScanRates ScanRatesId { get; set; }
        public LlpScanDensities ScanDensityId { get; set; }
        public bool MovementFilter { get; set; }
        public double MovementFilterValue { get; set; }
        public bool ReflectionFilter { get; set; }
        public int ReflectionFilterValue { get; set; }
        public int AngularFilter { get; set; }
        public bool HighDensityOn { get; set; }
        public int MaxScanRate { get; set; }
        public bool DarkAndShinyMode { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is LlpV6SettingModel))
                return false;

            LlpV6SettingModel other = (LlpV6SettingModel) obj;

            return ScanRatesId == other.ScanRatesId
                   && ScanDensityId == other.ScanDensityId
                   && ReflectionFilter == other.ReflectionFilter
                   && (!ReflectionFilter || ReflectionFilterValue == other.ReflectionFilterValue)
                   && MovementFilter == other.MovementFilter
                   && (!MovementFilter || Math.Abs(MovementFilterValue - other.MovementFilterValue) < double.Epsilon)
                   && AngularFilter == other.AngularFilter
                   && HighDensityOn == other.HighDensityOn
                   && MaxScanRate == other.MaxScanRate
                   && DarkAndShinyMode == other.DarkAndShinyMode
                   && base.Equals(obj);
        }

        public override LlpBaseSettingModel CreateEmptyModel()
        {
            // Same empty-model rule as the other versions: empty Name, Id -1, every other field at
            // its default.
            return new LlpV6SettingModel {Name = String.Empty};
        }

        protected override bool CloneData(LlpBaseSettingModel probeSetting, bool copyEverything = true)
        {
            if (!(probeSetting is LlpV6SettingModel  probeV6Setting))
                return false;

            base.CloneData(probeV6Setting, copyEverything);

            probeV6Setting.ScanRatesId = ScanRatesId;
            probeV6Setting.ScanDensityId = ScanDensityId;
            probeV6Setting.MovementFilter = MovementFilter;
            probeV6Setting.MovementFilterValue = MovementFilterValue;
            probeV6Setting.ReflectionFilter = ReflectionFilter;
            probeV6Setting.ReflectionFilterValue = ReflectionFilterValue;
            probeV6Setting.AngularFilter = AngularFilter;
            probeV6Setting.HighDensityOn = HighDensityOn;
            probeV6Setting.MaxScanRate = MaxScanRate;
            // Both filter values are copied whatever their flags are, matching the V5 behaviour.
            probeV6Setting.DarkAndShinyMode = DarkAndShinyMode;

            return true;
        }

        public override object Clone()
        {
            // Runs the full copy, so names and flags come along; LaserLineV6ProbeModel.CloneData
            // relies on this result being an LlpV6SettingModel.
            var cloneModel = new LlpV6SettingModel();
            CloneData(cloneModel);
            return cloneModel;
        }
    }
}
