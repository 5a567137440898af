/*
 * Maps LicensingSetting entities to the "Setting" table and uses the setting's Name as primary
 * key.
 */
using Velnonor.Licensing.Core.LicensingSettings;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Velnonor.Licensing.Persistence.Configurations
{
    internal class SettingConfig : IEntityTypeConfiguration<LicensingSetting>
    {
        public void Configure(EntityTypeBuilder<LicensingSetting> builder)
        {
            //Name the table property
            builder.ToTable("Setting");

            //Primary key
            builder.HasKey(x => x.Name);
        }
    }
}
