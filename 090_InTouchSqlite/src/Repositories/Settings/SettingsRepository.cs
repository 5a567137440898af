/*
 * Stores service settings as string key/value rows and exposes them as typed properties. A getter
 * reads the row by key, parses it with a TryParse-style delegate, and falls back to a fixed
 * default, with a warning, when the row is missing or unparsable. A setter stores the value's
 * ToString form and inserts the row if it is absent. It also reports the change to service metrics
 * under a lock that is shared by all instances. Each read and each write opens and disposes its
 * own context.
 */
using System;
using System.Linq;
using Velnonor.Logging;
using InTouch.Domain;
using InTouch.Logging;
using InTouch.Sqlite.Context;
using InTouch.Metrics;

namespace InTouch.Sqlite.Repositories.Settings;

internal class SettingsRepository : BaseContextRepository, ISettingsRepository
{
    /// <summary>
    /// Static, so writes from every instance in the process are serialized. Two writers setting a
    /// missing key therefore cannot both add a row.
    /// </summary>
    private static readonly object WriteSync = new();
    private readonly ILogger _logger;
    private readonly IServiceMetrics _serviceMetrics;

    public SettingsRepository(IContextFactory factory, ILogger logger, IServiceMetrics serviceMetrics) : base(factory)
    {
        _logger = logger;
        _serviceMetrics = serviceMetrics;
    }

    private static TimeSpan DefaultUpdateTimeout
    {
        // 180 minutes, which is three hours.
        get { return TimeSpan.FromMinutes(180.0); }
    }

    public TimeSpan UpdateTimeout
    {
        get
        {
            // The setter stores TimeSpan.ToString, so three hours is written as "03:00:00".
            // TimeSpan.TryParse reads that form back unchanged.
            return ReadSetting<TimeSpan>("UpdateTimeout", (string setting) =>
                (TimeSpan.TryParse(setting, out var result), result), DefaultUpdateTimeout);
        }
        set { WriteSetting("UpdateTimeout", value.ToString()); }
    }

    private static bool DefaultUpdatesEnabled
    {
        get { return true; }
    }

    private static bool DefaultUseCachingEnabled
    {
        get { return false; }
    }

    public bool UpdatesEnabled
    {
        get
        {
            // bool.ToString writes "True" or "False". bool.TryParse accepts these regardless of
            // case.
            return ReadSetting("UpdatesEnabled", (string setting) =>
                (bool.TryParse(setting, out var result), result), DefaultUpdatesEnabled);
        }
        set { WriteSetting("UpdatesEnabled", value.ToString()); }
    }

    public bool UseCachingEnabled
    {
        get
        {
            return ReadSetting("UseCachingEnabled", (string setting) =>
                (bool.TryParse(setting, out var result), result), DefaultUseCachingEnabled);
        }
        set { WriteSetting("UseCachingEnabled", value.ToString()); }
    }

    private static bool DefaultHealRepositoryEnabled
    {
        get { return true; }
    }

    public bool HealRepositoryEnabled
    {
        get
        {
            return ReadSetting("HealRepositoryEnabled", (string setting) =>
                (bool.TryParse(setting, out var result), result), DefaultHealRepositoryEnabled);

        }

        set { WriteSetting("HealRepositoryEnabled", value.ToString()); }
    }

    private static bool DefaultPurgeInvalidFilesEnabled
    {
        get
        {
            return true;
        }
    }

    public bool PurgeInvalidFilesEnabled
    {
        get
        {
            return ReadSetting("PurgeInvalidFilesEnabled", (string setting) =>
                (bool.TryParse(setting, out var result), result), DefaultPurgeInvalidFilesEnabled);
        }

        set { WriteSetting("PurgeInvalidFilesEnabled", value.ToString()); }
    }

    private static bool DefaultPurgeOrphanFilesEnabled
    {
        get
        {
            return true;
        }
    }

    public bool PurgeOrphanFilesEnabled
    {
        get
        {
            return ReadSetting("PurgeOrphanFilesEnabled", (string setting) =>
                (bool.TryParse(setting, out var result), result), DefaultPurgeOrphanFilesEnabled);
        }

        set { WriteSetting("PurgeOrphanFilesEnabled", value.ToString()); }
    }

    /// <summary>
    /// A missing row gives null, and TryParse fails on null. So a read of a never-written setting
    /// logs a warning and returns the default. For example, with no UpdatesEnabled row the getter
    /// returns true.
    /// </summary>
    private T ReadSetting<T>(string name, Func<string, (bool, T)> tryParseSetting, T defaultValue)
    {
        var str = ReadFromContext(name);

        var (success, result) = tryParseSetting(str);

        if (!success)
        {
            _logger.LogServiceWarn($"Could not parse setting {name} with value {str} going to fallback to {defaultValue}", nameof(SettingsRepository));
        }

        // On a failed parse, result holds default(T), such as false or TimeSpan.Zero. The explicit
        // default must be chosen instead.
        return success ? result : defaultValue;
    }

    private string ReadFromContext(string name)
    {
        using var db = UnitOfWork;

        // SingleOrDefault throws if two rows share the key.
        var record = db.Settings.SingleOrDefault(rs => rs.Key == name);
        return record?.Value;
    }

    private void WriteSetting(string name, string value)
    {
        using var db = UnitOfWork;
        // Lookup, insert or update, metrics report and save all run under one lock. Otherwise a
        // concurrent writer could read before this insert is saved.
        lock (WriteSync)
        {
            var record = db.Settings.SingleOrDefault(rs => rs.Key == name);
            if (record != null)
            {
                record.Value = value;
            }
            else
            {
                record = new Setting { Key = name, Value = value };
                db.Settings.Add(record);
            }
            // The change is reported before the save, so it is reported even if the save then
            // fails.
            _serviceMetrics.ReportSettingsUpdate(name, value);
            // A lock body cannot contain await, so the save is blocked on with Wait. Any failure
            // surfaces as an AggregateException.
            db.SaveChangesAsync().Wait();
        }
    }
}
