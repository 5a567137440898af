/*
 * Contract for reading LicensingSetting entries by name, all at once or filtered by type, plus the
 * grouped ServiceSettings, with updates taking a list, one setting, ServiceSettings, or a raw
 * name, value and type.
 */
using System.Collections.Generic;
using Velnonor.Licensing.Core.LicensingSettings;

namespace Velnonor.Licensing.Persistence.Repositories
{
    public interface ISettingsRepository
    {
        LicensingSetting Get(string name);

        IEnumerable<LicensingSetting> GetAll();

        IEnumerable<LicensingSetting> GetAllByType(LicensingSettingType type);

        ServiceSettings GetServiceSettings();

        void Update(IEnumerable<LicensingSetting> settings);

        void Update(ServiceSettings serviceSettings);

        void Update(LicensingSetting setting);

        void Update(string name, string value, LicensingSettingType type);
    }
}
