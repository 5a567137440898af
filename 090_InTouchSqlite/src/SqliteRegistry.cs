/*
 * StructureMap registry that maps the SQLite layer's interfaces to their implementations. Most are
 * transient, so each resolution builds a new object; the system details provider is the one
 * singleton.
 */
using InTouch.Sqlite.Context;
using InTouch.Sqlite.Repositories.Applications;
using InTouch.Sqlite.Repositories.Catalog;
using InTouch.Sqlite.Repositories.Files;
using InTouch.Sqlite.Repositories.Healing;
using InTouch.Sqlite.Repositories.Operations;
using InTouch.Sqlite.Repositories.Settings;
using InTouch.Sqlite.Repositories.Staging;
using InTouch.Sqlite.Services;
using StructureMap;

namespace InTouch.Sqlite;

public class SqliteRegistry : Registry
{
    public SqliteRegistry()
    {
        // Because these are transient, any per-instance state, such as BaseContextRepository's
        // save lock, belongs only to the object that was resolved.
        For<IContextFactory>().Use<ContextFactory>().Transient();
        For<IContextMigrator>().Use<ContextMigrator>().Transient();
        For<IApplicationRepository>().Use<ApplicationRepository>().Transient();
        For<IStageRepository>().Use<StageRepository>().Transient();
        For<IFilesRepository>().Use<FilesRepository>().Transient();
        For<ICatalogRepository>().Use<CatalogRepository>().Transient();
        For<ISettingsRepository>().Use<SettingsRepository>().Transient();
        // Singleton so the boot time computed in the provider's constructor stays the same for the
        // whole process instead of being recomputed on each resolution.
        For<ISystemDetails>().Use<SystemDetailsProvider>().Singleton();
        For<IHealingRepository>().Use<HealingRepository>().Transient();
        For<IOperationsRepository>().Use<OperationsRepository>().Transient();
        For<ISerializer>().Use<Serializer>().Transient();
        For<IDateMigratorRepository>().Use<DateMigratorRepository>().Transient();
        For<IOperationsFailureMigratorRepository>().Use<OperationsFailureMigratorRepository>().Transient();
    }
}
