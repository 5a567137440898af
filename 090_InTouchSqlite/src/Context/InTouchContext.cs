/*
 * Defines the EF Core model over SQLite and chooses how the connection is built. A constructor
 * stores a builder delegate and a file name; EF Core calls OnConfiguring on first use, which runs
 * the delegate and then sets Mode by comparing it with the two static defaults.
 * ConfigureConventions stores DateTimeOffset values as binary only under the SQLite provider, and
 * OnModelCreating adds keys, unique indexes, case-insensitive name collation and file foreign
 * keys. Subclasses reach Custom mode by passing their own delegate.
 */
using InTouch.Conventions;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using InTouch.Domain;
using File = InTouch.Domain.File;
using System.Security.AccessControl;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using InTouch.Conventions.Extensions;

namespace InTouch.Sqlite.Context
{
    public class InTouchContext : DbContext, IDbContext
    {
        /// <summary>
        /// Compared by reference in ConfigureContextMode, so a new lambda with the same body still
        /// counts as Custom.
        /// </summary>
        private readonly Action<DbContextOptionsBuilder, string> _builderAction;
        /// <summary>
        /// DefaultFileBuilder resolves this under RepositoryFolder; DefaultMemoryBuilder ignores
        /// it.
        /// </summary>
        private readonly string _file;

        public DbSet<Application> Applications { get; set; }
        public DbSet<Channel> Channels { get; set; }
        public DbSet<InstalledVersion> InstalledVersions { get; set; }
        public DbSet<FontLinkV2> FontLinksV2 { get; set; }
        public DbSet<File> Files { get; set; }
        public DbSet<FileV2> FilesV2 { get; set; }
        public DbSet<FileLink> FileLinks { get; set; }
        public DbSet<PreRequisiteLink> PreRequisiteLinks { get; set; }
        public DbSet<StagingRecord> StagingRecords { get; set; }
        public DbSet<RelatedAppRequisite> RelatedAppRequisites { get; set; }
        public DbSet<Setting> Settings { get; set; }
        public DbSet<PreRequisiteLog> PreRequisiteLogs { get; set; }
        public DbSet<OperationsLog> OperationsLogs { get; set; }
        public DbSet<OperationsFailure> OperationsFailure { get; set; }
        public DbSet<Resource> Resources { get; set; }
        public DbSet<ResourceLink> ResourceLinks { get; set; }
        public DbSet<Shortcut> Shortcuts { get; set; }
        public DbSet<Property> Properties { get; set; }
        public DbSet<RawDateReader> DatesConsistencyChecker { get; set; }

        public T Resolve<T>() where T : class
        {
            return this.GetService<T>();
        }

        /// <summary>
        /// ShortName plus ".db", later resolved against RepositoryFolder.
        /// </summary>
        private static string DefaultFile => $"{InTouchService.ShortName}.db";

        /// <summary>
        /// Uses the on-disk database, so Mode becomes File once configured.
        /// </summary>
        public InTouchContext()
            : this(DefaultFileBuilder, DefaultFile)
        {
        }

        protected InTouchContext(Action<DbContextOptionsBuilder, string> builderAction, string file = "")
        {
            // Created before any connection because DefaultFileBuilder points SQLite at a path
            // inside this folder, and SQLite does not create missing directories.
            InTouchEnvironment.RepositoryFolder.EnsureExists();

            _builderAction = builderAction;
            _file = file;
        }

        protected override void OnConfiguring(DbContextOptionsBuilder builder)
        {
            _builderAction(builder, _file);
            // Runs after the delegate, so Mode reflects the builder actually used.
            ConfigureContextMode();
        }

        private void ConfigureContextMode()
        {
            if (_builderAction == DefaultFileBuilder)
            {
                Mode = ContextMode.File;
            }
            else if (_builderAction == DefaultMemoryBuilder)
            {
                Mode = ContextMode.Memory;
            }
            else
            {
                Mode = ContextMode.Custom;
            }
        }

        /// <summary>
        /// Stays NotConfigured until EF Core first needs options and calls OnConfiguring.
        /// </summary>
        public ContextMode Mode { get; private set; } = ContextMode.NotConfigured;

        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            base.ConfigureConventions(configurationBuilder);

            // A Custom builder using another provider keeps the default DateTimeOffset mapping.
            if (Database.ProviderName == "Microsoft.EntityFrameworkCore.Sqlite")
            {
                // Stores DateTimeOffset as a 64-bit integer so SQLite compares and orders numbers;
                // nullable and non-nullable types each need their own registration.
                configurationBuilder.Properties<DateTimeOffset>().HaveConversion<DateTimeOffsetToBinaryConverter>();
                configurationBuilder.Properties<DateTimeOffset?>().HaveConversion<DateTimeOffsetToBinaryConverter>();
            }
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Mapped for queries, but no migration creates or drops its table.
            modelBuilder.Entity<RawDateReader>().Metadata.SetIsTableExcludedFromMigrations(true);

            // Saving a second row with the same application and version fails.
            modelBuilder.Entity<InstalledVersion>().HasIndex(iv => new { iv.ApplicationId, iv.Version }).IsUnique();

            modelBuilder.Entity<Application>().HasIndex(a => new { a.Name }).IsUnique();

            // NOCASE makes comparisons and the unique index case-insensitive, so "App" and "app"
            // collide.
            modelBuilder.Entity<Application>()
                        .Property(c => c.Name)
                        .UseCollation("NOCASE");

            modelBuilder.Entity<Channel>().HasIndex(c => new { c.Name }).IsUnique();

            modelBuilder.Entity<Channel>()
                        .Property(c => c.Name)
                        .UseCollation("NOCASE");

            // A Name may repeat across destinations or versions, but not within the same triple.
            modelBuilder.Entity<FileLink>().HasIndex(fl => new { fl.DestinationPath, fl.Name, fl.InstalledVersionId }).IsUnique();
            // Joins to File through Hash, File's single-column key; File has no navigation back.
            modelBuilder.Entity<FileLink>()
                        .HasOne(p => p.File)
                        .WithMany()
                        .HasForeignKey(x => x.Hash);

            modelBuilder.Entity<PreRequisiteLink>().HasIndex(fl => new { fl.Name, fl.InstalledVersionId }).IsUnique();
            modelBuilder.Entity<PreRequisiteLink>()
                        .HasOne(p => p.File)
                        .WithMany()
                        .HasForeignKey(x => x.Hash);

            // Legacy files are keyed by hash alone, while FileV2 adds ContextId, so one hash can
            // exist once per context.
            modelBuilder.Entity<File>().HasKey(f => new { f.Hash });

            modelBuilder.Entity<FileV2>().HasKey(f => new { f.Hash, f.ContextId });

            modelBuilder.Entity<FontLinkV2>().HasIndex(fl => new { fl.Name, fl.Version, fl.FileHash, fl.FileContextId, fl.InstalledVersionId }).IsUnique();

            // At most one log row per file per installed version; the second, non-unique index
            // covers filtering by version and result.
            modelBuilder.Entity<PreRequisiteLog>().HasIndex(prel => new { prel.InstalledVersionId, prel.FileHash }).IsUnique();
            modelBuilder.Entity<PreRequisiteLog>().HasIndex(prel => new { prel.InstalledVersionId, prel.Result });

            modelBuilder.Entity<Shortcut>().HasIndex(s => new { s.InstalledVersionId, s.Name, s.Path }).IsUnique();

            modelBuilder.Entity<Resource>().HasKey(r => r.Hash);
            modelBuilder.Entity<ResourceLink>().HasIndex(rl => new { rl.InstalledVersionId, rl.Name }).IsUnique();

            modelBuilder.Entity<Setting>().HasIndex(c => new { c.Key }).IsUnique();

            base.OnModelCreating(modelBuilder);
        }

        /// <summary>
        /// Compares the migrations in the assembly with those recorded in the connected database.
        /// </summary>
        public IEnumerable<string> GetPendingMigrations()
        {
            return Database.GetPendingMigrations();
        }

        /// <summary>
        /// FileInfo turns the combined path into a full one, e.g. folder /repo and file x.db give
        /// FileName=/repo/x.db.
        /// </summary>
        protected static readonly Action<DbContextOptionsBuilder, string> DefaultFileBuilder = (builder, file) =>
        {
            string fullFilePath = new FileInfo(Path.Combine(InTouchEnvironment.RepositoryFolder.FullName, file)).FullName;
            var dbFilename = $"FileName={fullFilePath}";

            builder.UseSqlite(new SqliteConnection(dbFilename));
            // Navigations such as FileLink.File then load on first access; the proxies require
            // virtual navigation properties.
            builder.UseLazyLoadingProxies();
        };

        protected static readonly Action<DbContextOptionsBuilder, string> DefaultMemoryBuilder = (builder, _) =>
        {
            // An in-memory database exists only while its connection stays open, so its data lasts
            // only as long as EF Core keeps that connection open.
            builder.UseSqlite("DataSource=:memory:");
            builder.UseLazyLoadingProxies();
        };
    }
}
