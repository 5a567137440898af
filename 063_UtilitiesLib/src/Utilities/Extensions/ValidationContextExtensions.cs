/*
 * Reads properties of the object being validated by name, for use inside validation logic.
 * CheckValidationIsEnabled builds on GetPropertyValue so that a boolean property can switch a
 * validation on or off.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace Utilities.Extensions
{
    public static class ValidationContextExtensions
    {
        public static object GetPropertyValue(this ValidationContext validationContext, string propertyName, bool ErrorOnPropertyIsNull = true)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                throw new ArgumentException("Property name cannot be null");
            }

            // Searches public and non-public, instance and static properties of the runtime object
            // type.
            PropertyInfo property = validationContext.ObjectType.GetProperty(propertyName,
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);

            if (property == null)
            {
                throw new ArgumentException("Property '" + propertyName + "' was not found");
            }

            // For a static property, the instance argument is ignored.
            object propertyValue = property.GetValue(validationContext.ObjectInstance);

            if (propertyValue == null && ErrorOnPropertyIsNull)
            {
                throw new ArgumentException("Property '" + propertyName + "' was null");
            }

            return propertyValue;
        }

        public static bool CheckValidationIsEnabled(this ValidationContext validationContext, string isEnabledBooleanPropertyName)
        {
            if (isEnabledBooleanPropertyName != null)
            {
                var enabled = validationContext.GetPropertyValue(isEnabledBooleanPropertyName);
                // The value goes through ToString, so a bool yields "True" or "False", and a
                // string "true" also parses. A value such as 1 fails and throws, and a null value
                // has already thrown in GetPropertyValue.
                if (!bool.TryParse(enabled.ToString(), out var isEnabled))
                {
                    throw new ArgumentException("Property '" + isEnabledBooleanPropertyName + "' was not a valid boolean property");
                }
                return isEnabled;
            }

            // A null property name means the validation is always on.
            return true;
        }
    }
}
