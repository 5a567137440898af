using Velnonor.Licensing.Core.SavedLogin;
using Velnonor.Licensing.Persistence.Converters;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Newtonsoft.Json;

namespace Velnonor.Licensing.Persistence.Configurations
{
    internal partial class SavedLoginSelectionConfig
    {
        /// <summary>
        /// The login query is kept as JSON; products are read back through LicenseProductConverter
        /// since LicenseProduct is built by its constructor.
        /// </summary>
        public void Configure(EntityTypeBuilder<SavedLoginSelection> builder)
        {
            builder.ToTable("SavedLogins");

            builder.HasKey(x => x.Id);

            builder.Property(x => x.LoginQuery)
                .HasConversion(
                    v => JsonConvert.SerializeObject(v),
                    v => JsonConvert.DeserializeObject<LoginQuery>(v, new LicenseProductConverter()));
        }
    }
}
