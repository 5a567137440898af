using System;
using Velnonor.Licensing.Core.Notifications;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Velnonor.Licensing.Persistence.Converters
{
    public class NotificationDataConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(INotificationDetails).IsAssignableFrom(objectType);
        }

        /// <summary>
        /// Expects a wrapper object of the form {"Name": typeName, "Value": details}, where Name
        /// picks the concrete INotificationDetails class.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            // This converts the notification details interface impl. Type to something
            // readable when retrieving from the database (since entityframework cannot convert
            // an interface to a column of type nvarchar)

            // Load JObject from stream and read .Name property
            var jObject = JObject.Load(reader);
            var name = jObject["Name"].Value<string>();

            // Stays null when Name matches none of the cases below, and Populate cannot fill a
            // null target.
            INotificationDetails obj = null;

            // Depending .Name value, convert to it's implementation
            switch (name)
            {
                // These strings have to match the names written into storage exactly; adding a new
                // details class means adding a case here as well.
                case "NotificationDetailsExpiration":
                    obj = new NotificationDetailsExpiration();
                    break;
                case "NotificationDetailsLicenseUpdate":
                    obj = new NotificationDetailsLicenseUpdate();
                    break;
                case "NotificationDetailsError":
                    obj = new NotificationDetailsError();
                    break;
                case "NotificationDetailsLicenseAdded":
                    obj = new NotificationDetailsLicenseAdded();
                    break;
                case "NotificationDetailsLicenseRemove":
                    obj = new NotificationDetailsLicenseRemove();
                    break;
                case "NotificationDetailsUpdateDenied":
                    obj = new NotificationDetailsUpdateDenied();
                    break;
            }

            // Deserialize .Value property to the type above
            serializer.Populate(jObject["Value"].CreateReader(), obj);

            // Return type that represents the implementation of INotificationDetails
            return obj;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Shape of the stored wrapper that ReadJson reads: a Name field plus the details under
        /// Value.
        /// </summary>
        internal class NotificationDetailsStructure
        {
            public string Name { get; set; }
            public INotificationDetails Value { get; set; }
        }
    }
}
