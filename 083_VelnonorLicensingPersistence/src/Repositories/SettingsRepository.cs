/*
 * Reads and writes licensing settings, running each query inside ExecuteOperation with the context
 * it supplies. Reads load untracked rows. Every Update overload ends in the collection overload,
 * which upserts each setting by name and saves once.
 */
using Velnonor.Licensing.Core.LicensingSettings;

using Microsoft.EntityFrameworkCore;

namespace Velnonor.Licensing.Persistence.Repositories;

internal class SettingsRepository : RepositoryBase, ISettingsRepository
{
    internal SettingsRepository(IDbContextFactory<LicensingContext> contextFactory)
        : base(contextFactory)
    {
    }

    public LicensingSetting Get(string name)
    {
        LicensingSetting setting = null;
        ExecuteOperation(
            (context) =>
            {
                // Untracked, so changes to the returned setting are not saved; the result is null
                // when no row has the name.
                setting = context.Settings.AsNoTracking().FirstOrDefault(x => x.Name == name);
            });

        return setting;
    }

    public IEnumerable<LicensingSetting> GetAll()
    {
        // Starts as an empty sequence, so the result is not null even if the operation never
        // assigns the list.
        var settings = Array.Empty<LicensingSetting>() as IEnumerable<LicensingSetting>;
        ExecuteOperation(
            (context) =>
            {
                settings = context.Settings.AsNoTracking().ToList();
            });

        return settings;
    }

    public IEnumerable<LicensingSetting> GetAllByType(LicensingSettingType type)
    {
        // Loads every setting, then filters by type in memory.
        return GetAll().Where(x => x.Type == type).ToList();
    }

    public ServiceSettings GetServiceSettings()
    {
        return new ServiceSettings { Settings = GetAllByType(LicensingSettingType.Service) };
    }

    public void Update(IEnumerable<LicensingSetting> settings)
    {
        ExecuteOperation(
            (context) =>
            {
                foreach (var setting in settings)
                {
                    // Settings are keyed by name: an existing one gets the new value and type,
                    // a new name is added.
                    var stored = context.Settings.FirstOrDefault(x => x.Name == setting.Name);
                    if (stored == null)
                    {
                        context.Settings.Add(new LicensingSetting { Name = setting.Name, Value = setting.Value, Type = setting.Type });
                    }
                    else
                    {
                        // The lookup is tracked, so these edits become updates at SaveChanges.
                        stored.Value = setting.Value;
                        stored.Type = setting.Type;
                    }
                }

                // One save for the whole batch, after all settings are applied.
                context.SaveChanges();
            });
    }

    public void Update(ServiceSettings serviceSettings)
    {
        // Copies each setting with Type forced to Service, so this overload only ever writes
        // service-type rows.
        Update(serviceSettings.Settings.Select(x => new LicensingSetting { Name = x.Name, Value = x.Value, Type = LicensingSettingType.Service }));
    }

    public void Update(LicensingSetting setting)
    {
        Update([setting]);
    }

    public void Update(string name, string value, LicensingSettingType type)
    {
        Update(new LicensingSetting { Name = name, Value = value, Type = type });
    }
}
