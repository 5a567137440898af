/*
 * Tests the licensing repositories against a real SQLite database. Each test instance builds a
 * service provider with a singleton context factory that points at a file in a new temporary
 * folder, then resolves the repository factory and creates repositories from it. Several tests
 * read back through a newly created repository, so the checks cover what another repository
 * instance sees. Dispose releases the provider before deleting the folder. The last test uses the
 * shared context registration and its fixed path instead, and removes the row it wrote.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Velnonor.Licensing.Core.LicensingSettings;
using Velnonor.Licensing.Core.Notifications;
using Velnonor.Licensing.Core.SavedLogin;
using Velnonor.Licensing.Models;
using Velnonor.Licensing.Persistence;
using Velnonor.Licensing.Persistence.Repositories;
using Xunit;

namespace Velnonor.Licensing.Tests;

/// <summary>
/// The repositories of 083 on a fresh SQLite file: each repository migrates the database when made.
/// </summary>
public sealed class PersistenceTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new class instance for each test, so every test gets its own folder and
    /// database file.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("licensing-db-").FullName;
    private readonly ServiceProvider _provider;
    private readonly IRepositoryFactory _factory;

    public PersistenceTests()
    {
        var services = new ServiceCollection();
        var path = Path.Combine(_folder, "app.data");
        // With pooling off, closed SQLite connections release the file, so the recursive
        // Directory.Delete in Dispose can remove it.
        services.AddDbContextFactory<LicensingContext>(o => o.UseSqlite($"Data Source={path};Pooling=False"), ServiceLifetime.Singleton);
        services.AddSingleton<IRepositoryFactory, RepositoryFactory>();
        _provider = services.BuildServiceProvider();
        _factory = _provider.GetRequiredService<IRepositoryFactory>();
    }

    public void Dispose()
    {
        // The provider must be disposed before the folder is deleted, so the singleton context
        // factory and its connections are released first.
        _provider.Dispose();
        Directory.Delete(_folder, true);
    }

    [Fact]
    public void Notification_is_written_and_read_back_with_its_details()
    {
        var details = new NotificationDetailsLicenseAdded
        {
            Model = new NotificationLicenseModel { Id = "key-1", Products = [new NotificationLicenseProductModel { Id = 7, Name = "Scan" }] }
        };

        var created = _factory.CreateNotificationRepository().CreateLicense(NotificationType.LicenseAdded, "key-1", DateTime.Now, details);

        var stored = Assert.Single(_factory.CreateNotificationRepository().GetAll());
        Assert.Equal(created.Id, stored.Id);
        Assert.Equal(NotificationType.LicenseAdded, stored.NotificationType);
        // The key passed to CreateLicense is stored as the one text entry.
        Assert.Equal(["key-1"], stored.TextData);
        var read = Assert.IsType<NotificationDetailsLicenseAdded>(stored.Details);
        Assert.Equal("Scan", Assert.Single(read.Model.Products).Name);
    }

    [Fact]
    public void Product_expiration_accepts_only_expiry_types_and_is_made_once()
    {
        var repo = _factory.CreateNotificationRepository();
        var expiry = new DateTime(2026, 1, 31);

        // Only expiry notification types are accepted, and LicenseAdded throws.
        Assert.Throws<ArgumentException>(() => repo.CreateProductExpiration(NotificationType.LicenseAdded, "Scan", expiry, 7, "key-1", null));

        Assert.NotNull(repo.CreateProductExpiration(NotificationType.ProductExpired, "Scan", expiry, 7, "key-1", null));
        // Repeating the same type, product and date returns null rather than storing a second row.
        Assert.Null(repo.CreateProductExpiration(NotificationType.ProductExpired, "Scan", expiry, 7, "key-1", null));
        // Another type, product or date is another notification.
        Assert.NotNull(repo.CreateProductExpiration(NotificationType.ProductIsAboutToExpire, "Scan", expiry, 7, "key-1", null));
        Assert.NotNull(repo.CreateProductExpiration(NotificationType.ProductExpired, "Scan", expiry.AddDays(1), 7, "key-1", null));

        // The three rows are the first ProductExpired, the ProductIsAboutToExpire and the next-day
        // ProductExpired.
        Assert.Equal(3, repo.GetAll().Count());
    }

    [Fact]
    public void Create_refuses_empty_text_and_prune_removes_only_old_notifications()
    {
        var repo = _factory.CreateNotificationRepository();
        // One empty entry in the text array rejects the whole call.
        Assert.Throws<ArgumentException>(() => repo.Create(NotificationType.GenericError, ["ok", ""], DateTime.Now, null));

        // The notification from 90 days back is pruned and the one from 89 days back is kept, so
        // the cutoff lies between those days. PruneNotifications returns the ids it removed.
        var old = repo.CreateGenericError(DateTime.Today.AddDays(-90), "old", null);
        var recent = repo.CreateGenericError(DateTime.Today.AddDays(-89), "recent", null);

        Assert.Equal([old.Id], repo.PruneNotifications());
        Assert.Equal(recent.Id, Assert.Single(repo.GetAll()).Id);
    }

    [Fact]
    public void Mark_as_read_and_remove_change_the_stored_notification()
    {
        var repo = _factory.CreateNotificationRepository();
        var n = repo.CreateDriverStatus(false, DateTime.Now, null);

        repo.MarkAsRead(n.Id);
        // Reading through a new repository shows the read flag was stored.
        Assert.True(_factory.CreateNotificationRepository().GetAll().Single().Read);

        repo.Remove(n.Id);
        Assert.Empty(_factory.CreateNotificationRepository().GetAll());
    }

    [Fact]
    public void Saved_login_is_found_by_its_products_and_removed()
    {
        var products = new[] { new LicenseProduct(3, "Scan", [new LicenseFeature { Id = 30, Name = "Export" }]) };
        var id = Guid.NewGuid();
        _factory.CreateSavedLoginRepository().Save(new SavedLoginSelection { Id = id, LoginQuery = new LoginQuery { LoginAnyProductQuery = products } });

        var repo = _factory.CreateSavedLoginRepository();
        Assert.Equal(id, repo.GetByQuery(products).Id);
        // The same product id and name without its feature does not match, so the lookup compares
        // features too.
        Assert.Null(repo.GetByQuery([new LicenseProduct(3, "Scan", [])]));
        // The feature on its own is not a match for a query saved with products.
        Assert.Null(repo.GetByQuery([new LicenseFeature { Id = 30, Name = "Export" }]));

        Assert.True(repo.RemoveByQuery(products));
        // The second removal finds nothing and returns false.
        Assert.False(repo.RemoveByQuery(products));
        Assert.Empty(repo.GetAll());
    }

    [Fact]
    public void Settings_are_kept_by_name_and_service_settings_by_type()
    {
        var repo = _factory.CreateSettingsRepository();
        repo.Update("Language", "de", LicensingSettingType.Application);
        // A second Update with the same name replaces the value instead of adding a row.
        repo.Update("Language", "fr", LicensingSettingType.Application);
        repo.Update(new ServiceSettings { Settings = [new LicensingSetting { Name = "ServerHost", Value = "localhost" }] });

        var read = _factory.CreateSettingsRepository();
        Assert.Equal("fr", read.Get("Language").Value);
        // The two settings are Language and ServerHost, so GetAll also lists service settings.
        Assert.Equal(2, read.GetAll().Count());
        var service = Assert.Single(read.GetServiceSettings().Settings);
        // The service setting is read back with type Service, although the object passed to Update
        // left Type unset.
        Assert.Equal(("ServerHost", "localhost", LicensingSettingType.Service), (service.Name, service.Value, service.Type));
    }

    [Fact]
    public void Licensing_context_as_the_manager_registers_it_opens_its_database_file()
    {
        var services = new ServiceCollection();
        // AddLicensingContext registers the context on the file at
        // LicensingContextExtensions.AppContextPath, not on the temporary folder.
        services.AddLicensingContext();
        services.AddSingleton<IRepositoryFactory, RepositoryFactory>();
        using var provider = services.BuildServiceProvider();
        var repo = provider.GetRequiredService<IRepositoryFactory>().CreateNotificationRepository();
        // A fresh GUID text lets the test find its own row among any rows already in that shared
        // file.
        var text = Guid.NewGuid().ToString();

        var created = repo.CreateGenericError(DateTime.Now, text, null);
        try
        {
            Assert.True(File.Exists(LicensingContextExtensions.AppContextPath));
            Assert.Contains(repo.GetAll(), n => n.Id == created.Id && n.TextData.Single() == text);
        }
        finally
        {
            // Removing the row in finally keeps it out of the shared database even when an
            // assertion fails.
            repo.Remove(created.Id);
        }
    }
}
