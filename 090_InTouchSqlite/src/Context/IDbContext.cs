/*
 * Exposes the EF Core context's entity sets, saving, pending-migration listing and internal
 * service resolution as an interface, which InTouchContext implements. The File alias picks the
 * domain File type over System.IO.File. Instances are disposable, synchronously or asynchronously.
 */
using InTouch.Domain;
using File = InTouch.Domain.File;
using Microsoft.EntityFrameworkCore;

namespace InTouch.Sqlite.Context
{
    public interface IDbContext : IDisposable, IAsyncDisposable
    {
        DbSet<Application> Applications { get; }
        DbSet<Channel> Channels { get; }
        DbSet<InstalledVersion> InstalledVersions { get; }
        DbSet<FontLinkV2> FontLinksV2 { get; }
        DbSet<File> Files { get; }
        DbSet<FileV2> FilesV2 { get; }
        DbSet<FileLink> FileLinks { get; }
        DbSet<PreRequisiteLink> PreRequisiteLinks { get; }
        DbSet<StagingRecord> StagingRecords { get; }
        DbSet<RelatedAppRequisite> RelatedAppRequisites { get; }
        DbSet<Setting> Settings { get; }
        DbSet<PreRequisiteLog> PreRequisiteLogs { get; }
        DbSet<OperationsLog> OperationsLogs { get; }
        DbSet<OperationsFailure> OperationsFailure { get; }
        DbSet<Resource> Resources { get; }
        DbSet<ResourceLink> ResourceLinks { get; }
        DbSet<Shortcut> Shortcuts { get; }
        DbSet<Property> Properties { get; }
        /// <summary>
        /// Maps RawDateReader, whose table InTouchContext leaves out of migrations.
        /// </summary>
        DbSet<RawDateReader> DatesConsistencyChecker { get; }
        Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);

        IEnumerable<string> GetPendingMigrations();
        /// <summary>
        /// InTouchContext answers this through EF Core's GetService, so T must be a service known
        /// to the context.
        /// </summary>
        T Resolve<T>() where T : class;
    }
}
