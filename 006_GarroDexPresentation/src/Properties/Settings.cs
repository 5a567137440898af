/*
 * Typed access to the screens' stored settings; each property reads and writes its value by name
 * through ApplicationSettingsBase, and the attribute default applies until a value is stored.
 */
using System.Configuration;

namespace GarroDex.Presentation.Properties
{
    /// <summary>
    /// User settings of the screens, kept between runs.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single instance so it can be used from several threads.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// User-scoped: the value is kept per user and stored once Save is called; it starts as
        /// true.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool GuidedSphereCompensation
        {
            // The indexer key is the property's name, so renaming the property changes which
            // stored value it reads.
            get { return (bool)this[nameof(GuidedSphereCompensation)]; }
            set { this[nameof(GuidedSphereCompensation)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool GuidedPlaneCompensation
        {
            get { return (bool)this[nameof(GuidedPlaneCompensation)]; }
            set { this[nameof(GuidedPlaneCompensation)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool GuidedHoleCompensation
        {
            get { return (bool)this[nameof(GuidedHoleCompensation)]; }
            set { this[nameof(GuidedHoleCompensation)] = value; }
        }

        /// <summary>
        /// Starts false, as do the other adapter and rotation options below.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool SphereCompensationWithAdapter
        {
            get { return (bool)this[nameof(SphereCompensationWithAdapter)]; }
            set { this[nameof(SphereCompensationWithAdapter)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool HoleCompensationWithAdapter
        {
            get { return (bool)this[nameof(HoleCompensationWithAdapter)]; }
            set { this[nameof(HoleCompensationWithAdapter)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool EighthAxisIsHalfRotation
        {
            get { return (bool)this[nameof(EighthAxisIsHalfRotation)]; }
            set { this[nameof(EighthAxisIsHalfRotation)] = value; }
        }

        /// <summary>
        /// Text a static IP address given to an arm may not contain; empty means no exclusion.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string WallENetworkSubnetExclusion
        {
            // Application-scoped, so the property has no setter and its value comes from the
            // application's configuration rather than from the user.
            get { return (string)this[nameof(WallENetworkSubnetExclusion)]; }
        }
    }
}
