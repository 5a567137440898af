/*
 * Holds one laser line probe profile as plain auto-properties that store whatever is assigned.
 * Setting a value makes no check and no driver call. The object reaches the driver only when it is
 * passed to a probe method such as AddSetting or SetSetting.
 */
using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// One saved scanner profile, with the values as set.
    /// </summary>
    internal class LaserLineProbeSettingsImplementer : ILaserLineProbeSettings
    {
        private GarroDexApiSingleton the_api;

        internal LaserLineProbeSettingsImplementer(GarroDexApiSingleton api)
        {
            the_api = api;
        }

        /// <summary>
        /// Leaves the_api null, so such an instance holds only its property values.
        /// </summary>
        internal LaserLineProbeSettingsImplementer()
        {
        }

        public virtual string SettingName { get; set; }
        public virtual int Exposure { get; set; }
        public virtual int LowThreshold { get; set; }
        public virtual int WidthThreshold { get; set; }
        public virtual int HighThreshold { get; set; }
        public virtual VelnonorScanAlgorithm Algorithm { get; set; }
        public virtual VelnonorScanRate ScanRate { get; set; }
        public virtual VelnonorScanDensity ScanDensity { get; set; }
        public virtual int LaserIntensity { get; set; }
        public virtual bool ReflectionFilterOn { get; set; }
        public virtual int ReflectionFilter { get; set; }
        public virtual bool MovementFilterOn { get; set; }
        public virtual double MovementFilter { get; set; }
        /// <summary>
        /// IsCurrentSetting and Id are settable like the rest; nothing here keeps them unique or
        /// consistent across profiles.
        /// </summary>
        public virtual bool IsCurrentSetting { get; set; }
        public virtual int AngularThreshold { get; set; }
        public virtual bool HighDensityOn { get; set; }
        public virtual int MaxScanRate { get; set; }
        public virtual bool DarkAndShinyMode { get; set; }
        public virtual int Id { get; set; }
    }
}
