using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.Domain;
using InTouch.MediatR;
using InTouch.Metrics;
using InTouch.Sqlite;
using InTouch.Sqlite.Context;
using InTouch.Sqlite.Repositories.Applications;
using InTouch.Sqlite.Repositories.Catalog;
using InTouch.Sqlite.Repositories.Files;
using InTouch.Sqlite.Repositories.Healing;
using InTouch.Sqlite.Repositories.Operations;
using InTouch.Sqlite.Repositories.Settings;
using InTouch.Sqlite.Services;
using StructureMap;
using Velnonor.Logging;
using Xunit;

namespace InTouch.Tests;

/// <summary>
/// The service's local database: created by the migrations, written and read through the
/// repositories the service registers (SqliteRegistry), on a temp file.
/// </summary>
public sealed class SqliteRepositoriesTests : IDisposable
{
    private readonly string _databaseFile = Path.Combine(Path.GetTempPath(), $"intouch-{Guid.NewGuid():N}.db");

    /// <summary>
    /// An InTouchContext (its own type, so its migrations apply) on the given file through the
    /// context's own file builder instead of the machine's repository database.
    /// </summary>
    private static InTouchContext NewContext(string file)
    {
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        var fileBuilder = typeof(InTouchContext)
            .GetField("DefaultFileBuilder", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!
            .GetValue(null);
        return (InTouchContext)Activator.CreateInstance(typeof(InTouchContext), flags, null, new[] { fileBuilder, file }, null)!;
    }

    private sealed class TempFileContextFactory(string file) : IContextFactory
    {
        public IDbContext GetNewDbContext() => NewContext(file);
    }

    private Container NewService()
    {
        var container = new Container(cfg =>
        {
            cfg.AddRegistry<SqliteRegistry>();
            cfg.AddRegistry<MetricsRegistry>();
            cfg.AddRegistry<MediatRRegistry>();
            cfg.For<ILogger>().Use(Log.For("InTouch.Tests"));
        });
        container.Configure(cfg => cfg.For<IContextFactory>().Use(new TempFileContextFactory(_databaseFile)));
        return container;
    }

    private static Manifest Manifest(string version) => new() { Name = "PointsViewer", FullVersionName = version, Channel = "Stable" };

    [Fact]
    public async Task Database_is_created_written_and_read_back_after_a_restart()
    {
        using (var service = NewService())
        {
            await service.GetInstance<IContextMigrator>().Migrate();

            var settings = service.GetInstance<ISettingsRepository>();
            settings.UseCachingEnabled = true;
            settings.UpdateTimeout = TimeSpan.FromMinutes(45);

            var applications = service.GetInstance<IApplicationRepository>();
            await applications.UpdateInstalledVersionStatus(Manifest("1.0.0"), InstallationStatus.Installed);
            await applications.UpdateInstalledVersionStatus(Manifest("1.1.0"), InstallationStatus.Installed);
            await applications.UpdateInstalledVersionStatus(Manifest("1.2.0"), InstallationStatus.Installed);
        }

        using (var restarted = NewService())
        {
            await restarted.GetInstance<IContextMigrator>().Migrate();

            var settings = restarted.GetInstance<ISettingsRepository>();
            Assert.True(settings.UseCachingEnabled);
            Assert.Equal(TimeSpan.FromMinutes(45), settings.UpdateTimeout);

            // Nothing is staged, so all but the highest version may be pruned, oldest first.
            var toPrune = restarted.GetInstance<IApplicationRepository>().GetVersionsToPrune("pointsviewer");
            Assert.Equal(new[] { "1.0.0", "1.1.0" }, toPrune.Select(manifest => manifest.FullVersionName));
        }
    }

    [Fact]
    public async Task New_database_has_no_pending_migrations_and_default_settings()
    {
        using var service = NewService();
        await service.GetInstance<IContextMigrator>().Migrate();

        using (var context = NewContext(_databaseFile))
            Assert.Empty(context.GetPendingMigrations());

        var settings = service.GetInstance<ISettingsRepository>();
        Assert.False(settings.UseCachingEnabled);
        Assert.True(settings.UpdatesEnabled);
        Assert.Equal(TimeSpan.FromHours(3), settings.UpdateTimeout);
    }

    [Fact]
    public async Task A_batch_holding_the_same_file_twice_registers_it_once()
    {
        using var service = NewService();
        await service.GetInstance<IContextMigrator>().Migrate();
        var files = service.GetInstance<IFilesRepository>();
        var context = Guid.NewGuid();

        await files.RegisterLegacyFiles(new[] { new Domain.File { Hash = "h1", Size = 3 }, new Domain.File { Hash = "h1", Size = 3 } });
        await files.RegisterFiles(new[] { new FileV2 { Hash = "h2", Size = 3, ContextId = context }, new FileV2 { Hash = "h2", Size = 3, ContextId = context } });

        Assert.Equal(new[] { "h1" }, files.Files.Select(file => file.Hash));
        Assert.Equal(new[] { "h2" }, files.GetOrphanFiles().Select(file => file.Hash));
    }

    [Fact]
    public async Task The_library_shows_the_running_install_of_an_app_that_also_has_a_failure()
    {
        using var service = NewService();
        await service.GetInstance<IContextMigrator>().Migrate();
        var applications = service.GetInstance<IApplicationRepository>();
        await applications.UpdateInstalledVersionStatus(Manifest("1.0.0"), InstallationStatus.FailedToDownloadFiles);
        await service.GetInstance<IOperationsRepository>().AddOrUpdateFailure("PointsViewer", "Stable", "1.0.0", OperationType.Install, "FailedToDownloadFiles", Array.Empty<string>());
        await applications.UpdateInstalledVersionStatus(Manifest("1.1.0"), InstallationStatus.Installing);

        var attempt = service.GetInstance<ICatalogRepository>().GetLibraryCatalog().Single().LastAttempt;

        Assert.Equal("1.1.0", attempt.Version);
        Assert.Equal(DTO.InstallationStatus.InProgress, attempt.Status);
    }

    [Fact]
    public async Task Failure_history_migrates_past_a_failed_version_with_no_operation_log()
    {
        using var service = NewService();
        await service.GetInstance<IContextMigrator>().Migrate();
        var applications = service.GetInstance<IApplicationRepository>();
        await applications.UpdateInstalledVersionStatus(new Manifest { Name = "Unlogged", FullVersionName = "1.0.0", Channel = "Stable" }, InstallationStatus.FailedToDownloadFiles);
        await applications.UpdateInstalledVersionStatus(Manifest("1.0.0"), InstallationStatus.FailedToDownloadFiles);
        await service.GetInstance<IOperationsRepository>().Log(Guid.NewGuid().ToString(), "PointsViewer", "1.0.0", "Stable", "", OperationType.Install);

        await service.GetInstance<IOperationsFailureMigratorRepository>().MigrateOperationsFailureHistory();

        using var context = NewContext(_databaseFile);
        Assert.Equal(new[] { "PointsViewer" }, context.OperationsFailure.Select(failure => failure.InstalledVersion.Application.Name));
    }

    public void Dispose()
    {
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        System.IO.File.Delete(_databaseFile);
    }
}
