/*
 * Builds a LicensingContext for Entity Framework design-time tools such as migrations, over a
 * fixed SQLite file that differs from the app.data path the running application uses.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace Velnonor.Licensing.Persistence
{
    internal class DesignTimeLicensingContextFactory : IDesignTimeDbContextFactory<LicensingContext>
    {
        public LicensingContext CreateDbContext(string[] args)
        {
            var builder = new DbContextOptionsBuilder<LicensingContext>();
            builder.UseSqlite("Data Source=blog.db");
            return new LicensingContext(builder.Options);
        }
    }
}
