/*
 * Maps Notification to the Notifications table with a generated integer key and stores its two
 * non-scalar members as JSON text: TextData through Json.NET directly, Details through a wrapper
 * that names the details class.
 */
using Velnonor.Licensing.Core.Notifications;
using Velnonor.Licensing.Persistence.Converters;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Newtonsoft.Json;

namespace Velnonor.Licensing.Persistence.Configurations
{
    internal partial class NotificationConfig
    {
        /// <summary>
        /// Text data is kept as a JSON array; details as the {"Name", "Value"} wrapper that
        /// NotificationDataConverter reads back into the named details class.
        /// </summary>
        public void Configure(EntityTypeBuilder<Notification> builder)
        {
            builder.ToTable("Notifications");

            builder.HasKey(x => x.Id);
            builder.Property(x => x.Id).ValueGeneratedOnAdd();

            // A stored JSON "null" reads back as an empty list instead of null.
            builder.Property(x => x.TextData)
                .HasConversion(
                    v => JsonConvert.SerializeObject(v),
                    v => JsonConvert.DeserializeObject<List<string>>(v) ?? new List<string>());

            builder.Property(x => x.Details)
                .HasConversion(
                    v => SerializeDetails(v),
                    v => DeserializeDetails(v));
        }

        private static string SerializeDetails(INotificationDetails details)
        {
            if (details == null)
            {
                return null;
            }

            // Only the type's short name is stored, without namespace or assembly, so the reader
            // matches on that name alone.
            var structure = new NotificationDataConverter.NotificationDetailsStructure
            {
                Name = details.GetType().Name,
                Value = details
            };

            return JsonConvert.SerializeObject(structure, new JsonSerializerSettings { ContractResolver = new WritablePropertiesOnlyResolver() });
        }

        private static INotificationDetails DeserializeDetails(string json)
        {
            // Empty or missing text reads back as no details; anything else goes through
            // NotificationDataConverter.
            return string.IsNullOrEmpty(json)
                ? null
                : JsonConvert.DeserializeObject<INotificationDetails>(json, new NotificationDataConverter());
        }
    }
}
