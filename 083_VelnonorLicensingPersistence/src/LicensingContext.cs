/*
 * Defines the Entity Framework Core context for the licensing store, with tables for
 * notifications, shown-expiration markers, settings and saved login selections. No mapping is
 * declared here: OnModelCreating applies every IEntityTypeConfiguration class found in the
 * assembly that contains this context.
 */
using System.Reflection;

using Velnonor.Licensing.Core.LicensingSettings;
using Velnonor.Licensing.Core.Notifications;
using Velnonor.Licensing.Core.SavedLogin;

using Microsoft.EntityFrameworkCore;

namespace Velnonor.Licensing.Persistence
{
    public class LicensingContext : DbContext
    {
        public DbSet<Notification> Notifications { get; set; }

        public DbSet<ShownExpiration> ShownExpirations { get; set; }

        public DbSet<LicensingSetting> Settings { get; set; }

        public DbSet<SavedLoginSelection> SavedLogins { get; set; }

        public LicensingContext(DbContextOptions options)
            : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            var configurations = Assembly.GetAssembly(typeof(LicensingContext));
            modelBuilder.ApplyConfigurationsFromAssembly(configurations);
        }
    }
}
