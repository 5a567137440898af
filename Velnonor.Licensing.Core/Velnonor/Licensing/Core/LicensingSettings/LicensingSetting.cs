namespace Velnonor.Licensing.Core.LicensingSettings
{
    /// <summary>
    /// One named setting, stored as text.
    /// </summary>
    public class LicensingSetting
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public LicensingSettingType Type { get; set; }
    }

    public enum LicensingSettingType
    {
        /// <summary>Setting of the Licensing Manager itself.</summary>
        Application,

        /// <summary>Setting handed to the licensing service.</summary>
        Service,
    }

    /// <summary>
    /// The settings of type <see cref="LicensingSettingType.Service"/> taken together.
    /// </summary>
    public class ServiceSettings
    {
        public IEnumerable<LicensingSetting> Settings { get; set; } = [];
    }
}
