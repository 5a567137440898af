using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using UtilitiesLib.Attributes.API;
using UtilitiesLib.Localisation;
using Utilities.Attributes;

namespace UtilitiesLib.Extensions
{
    /// <summary>
    /// Extension methods for addional Enumeration funcitonality
    /// </summary>
    public static class EnumerationExtensions
    {
        /// <summary>
        /// Returns the description of the Enum.
        /// </summary>
        /// <param name="theEnum"></param>
        /// <returns></returns>
        public static string Description(this Enum theEnum)
        {
            String retStr = String.Empty;
            foreach (var fieldInfo in theEnum.GetType().GetFields())
            {
                var d = Attribute.GetCustomAttribute(fieldInfo, typeof(DescriptionAttribute)) as DescriptionAttribute;
                // The member is found by comparing field names with ToString, ignoring case. A
                // value that is not a single named member, such as a combined flags value, gives
                // an empty string. So does a member without the attribute.
                if (d != null && fieldInfo.Name.Equals(theEnum.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    retStr = d.Description;
                    break;
                }
            }
            return retStr;
        }

        /// <summary>
        /// Returns an API Description of the Enum.
        /// <br></br>For more details see: <see cref="APIDescriptionAttribute"/>.
        /// <br></br>This method is used to produce API consitent responses so its
        /// best not to touch unless absolutely needed.
        /// </summary>
        /// <param name="theEnum"></param>
        /// <returns></returns>
        public static string APIDescription(this Enum theEnum)
        {
            string retStr = String.Empty;
            foreach (var fieldInfo in theEnum.GetType().GetFields())
            {
                var d = Attribute.GetCustomAttribute(fieldInfo, typeof(APIDescriptionAttribute)) as APIDescriptionAttribute;
                // This is the same lookup as Description, but it reads APIDescriptionAttribute.
                // Unmatched values also return an empty string.
                if (d != null && fieldInfo.Name.Equals(theEnum.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    retStr = d.APIDescription;
                    break;
                }
            }
            return retStr;
        }

        /// <summary>
        /// Returns a translatable description for this enumeration.
        /// </summary>
        /// <param name="theEnum">This enumeration.</param>
        public static string TranslatedDescription(this Enum theEnum)
        {
            var type = theEnum.GetType();
            var field = type.GetField(theEnum.ToString());

            // GetField returns null for values that are not a single named member. Those values,
            // and members without the attribute, get the not-found text.
            if (field?.IsDefined(typeof(TranslatableDescriptionAttribute)) != true)
                return UIStrings.TRANSLATION_NOT_FOUND;

            Type t = type;
            var assembly = System.Reflection.Assembly.GetAssembly(theEnum.GetType());
            // The enum type itself must carry ResourceLocationAttribute. Without it location is
            // null and the next line throws.
            var location = (ResourceLocationAttribute)t.GetCustomAttribute(typeof(ResourceLocationAttribute));
            var resourceManager = new System.Resources.ResourceManager(location.ResourceLocation, assembly);

            var descriptionAttribute = type.GetField(theEnum.ToString()).GetCustomAttribute(typeof(TranslatableDescriptionAttribute)) as TranslatableDescriptionAttribute; //Obtain the description attribute that matches what has been set.
            var captionKeyIdentifier = descriptionAttribute.CaptionName; //The key in the resx file
            // The lookup uses the current thread's UI culture. ResourceManager returns null when
            // the key is absent.
            return resourceManager.GetString(captionKeyIdentifier, Thread.CurrentThread.CurrentUICulture);
        }
    }
}
