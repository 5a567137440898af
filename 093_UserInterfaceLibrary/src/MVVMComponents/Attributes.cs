using System.IO;
namespace UserInterfaceLibrary.MVVMComponents
{
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Reflection;
    using Utilities.Extensions;
    using UtilitiesLib.Extensions;

    /// <summary>
    /// Attribute for annotation to ensure a property expresses a valid directory.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class DirectoryExistsAttribute : ValidationAttribute
    {
        private readonly string m_CheckActive;
        private readonly bool m_ValidOnExist;
        private readonly string m_Prefix;
        private readonly string m_Suffix;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="validOnExist">Whether the established directory should exist for the property value to be valid.</param>
        /// <param name="prefix">A property that should be concatenated to the beginning of the directory string</param>
        /// <param name="suffix">A property that should be concatenated to the end of the directory string</param>
        /// <param name="checkActive">A boolean property that should be used to determine whether to check for the directory defined by the other parameters true-y-ness</param>
        public DirectoryExistsAttribute(bool validOnExist = true, string prefix = null, string suffix = null, string checkActive = null)
        {
            m_CheckActive = checkActive;
            m_ValidOnExist = validOnExist;
            m_Prefix = prefix;
            m_Suffix = suffix;
        }

        /// <summary>
        /// Validation method
        /// </summary>
        /// <param name="value">The value of the property that the annotation is being used on</param>
        /// <param name="validationContext">The properties of the instance of the object that is being validated</param>
        /// <returns>Whether the property is valid based on the validation logic</returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The condition property is cast straight to bool, so it must be a non-null bool
            // property when a name is given.
            if (m_CheckActive is null || (bool)validationContext.GetPropertyValue(m_CheckActive))
            {
                if (value is not null && !string.IsNullOrEmpty(value.ToString()))
                {
                    // The value itself is checked as a folder name before any prefix or suffix is
                    // resolved, so a bad value fails without touching the placeholders.
                    if (!$"{value}".IsValidFolderName())
                    {
                        return new ValidationResult(this.FormatErrorMessage(validationContext.DisplayName), [validationContext.DisplayName]);
                    }

                    var prefix = "";
                    var suffix = "";

                    if (m_Prefix != null)
                    {
                        // Placeholders such as "[Name]" are swapped for the value of that property
                        // on the validated object; an unknown name throws rather than failing
                        // validation.
                        prefix = this.ReplacePropertyPlaceholders(m_Prefix, validationContext);
                        if (!prefix.IsValidFolderName())
                        {
                            return new ValidationResult(this.FormatErrorMessage(validationContext.DisplayName), [validationContext.DisplayName]);
                        }
                    }

                    if (m_Suffix != null)
                    {
                        suffix = this.ReplacePropertyPlaceholders(m_Suffix, validationContext);
                        if (!suffix.IsValidFolderName())
                        {
                            return new ValidationResult(this.FormatErrorMessage(validationContext.DisplayName), [validationContext.DisplayName]);
                        }
                    }

                    // Empty prefix or suffix strings are dropped by Path.Combine, so with neither
                    // set the value is checked as given.
                    var directoryName = Path.Combine(prefix, value.ToString(), suffix);

                    // One check serves both modes: with validOnExist the folder must exist,
                    // without it the folder must not exist.
                    if (m_ValidOnExist && !Directory.Exists(directoryName) || !m_ValidOnExist && Directory.Exists(directoryName))
                    {
                        return new ValidationResult(this.FormatErrorMessage(validationContext.DisplayName), [validationContext.DisplayName]);
                    }
                }
            }
            return ValidationResult.Success;
        }

        private string ReplacePropertyPlaceholders(string value, ValidationContext validationContext)
        {
            var complete = false;
            while (!complete)
            {
                // Each pass resolves the first bracket pair and replaces every occurrence of it,
                // looping until no '[' and ']' remain.
                if (value.IndexOf('[') >= 0 && value.IndexOf(']') >= 0)
                {
                    var propertyStartIndex = value.IndexOf('[') + 1;
                    // The first ']' is taken, so with "a]b[c]" the ']' comes before the '[' and
                    // Substring gets a negative length and throws.
                    var propertyEndIndex = value.IndexOf(']');
                    var inputPropertyName = value.Substring(propertyStartIndex, propertyEndIndex - propertyStartIndex);

                    PropertyInfo? prop = validationContext.ObjectType.GetProperty(inputPropertyName);
                    if (prop != null)
                    {
                        // Leading and trailing '/' are trimmed so the resolved value joins cleanly
                        // with the rest of the path.
                        var propValue = $"{prop.GetValue(validationContext.ObjectInstance)}".Trim('/');
                        // If the property's value itself holds a bracket pair, the loop goes on to
                        // resolve that as well, and a value that names itself never ends the loop.
                        value = value.Replace('[' + inputPropertyName + ']', propValue);
                    }
                    else
                    {
                        throw new ArgumentException("Property '" + inputPropertyName + "' was not found");
                    }
                }
                else
                {
                    complete = true;
                }
            }
            return value;
        }
    }

    /// <summary>
    /// Attribute for annotation to ensure a property is less than another.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class LessThanPropertyAttribute : ValidationAttribute
    {
        private readonly string m_propertyName;
        private readonly string? m_ConditionPropertyName;
        private readonly bool m_ErrorOnEquality;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="propertyName">The name of the object property that the target should be less than</param>
        /// <param name="errorOnEquality">Whether an error in the validity of the target should be flagged when it is equal to the inequality target</param>
        /// <param name="conditionalBoolPropertyName">Optional property name to a conditional variable that should determine whether the validation needs to take place</param>
        public LessThanPropertyAttribute(string propertyName, bool errorOnEquality, string? conditionalBoolPropertyName = null)
        {
            m_propertyName = propertyName;
            m_ConditionPropertyName = conditionalBoolPropertyName;
            m_ErrorOnEquality = errorOnEquality;
        }

        /// <summary>
        /// Validation method
        /// </summary>
        /// <param name="value">The value of the property that the annotation is being used on</param>
        /// <param name="validationContext">The properties of the instance of the object that is being validated</param>
        /// <returns>Whether the property is valid based on the validation logic</returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (validationContext.CheckValidationIsEnabled(m_ConditionPropertyName))
            {
                // Empty and null values pass, so required-ness has to come from another attribute.
                if (value is not null && !string.IsNullOrEmpty(value.ToString()))
                {
                    var propertyValue = validationContext.GetPropertyValue(m_propertyName);

                    if (propertyValue is not null)
                    {
                        // Both sides are compared as decimals parsed from their text; if either
                        // fails to parse the check passes.
                        if (decimal.TryParse($"{propertyValue}", out decimal propertyValueDecimal) && decimal.TryParse($"{value}", out decimal valueDecimal))
                        {
                            // With errorOnEquality the value must be strictly less, e.g. 5 against
                            // 5 fails; without it only a larger value fails.
                            if (m_ErrorOnEquality && valueDecimal >= propertyValueDecimal)
                            {
                                return new ValidationResult(this.FormatErrorMessage(validationContext.DisplayName), [validationContext.DisplayName]);
                            }
                            if (valueDecimal > propertyValueDecimal)
                            {
                                return new ValidationResult(this.FormatErrorMessage(validationContext.DisplayName), [validationContext.DisplayName]);
                            }
                        }
                    }
                }
            }
            return ValidationResult.Success;
        }
    }

    /// <summary>
    /// Attribute for annotation to ensure a property is not equal to a particular string
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class StringNotEqualTo : ValidationAttribute
    {
        private readonly string m_InvalidStringPropertyName;
        private readonly string? m_ErrorMessagePropertyName;

        /// <summary>
        /// Constructor of the attribute
        /// </summary>
        /// <param name="invalidStringPropertyName">The property to retrieve the invalid string value from</param>
        /// <param name="errorMessagePropertyName">Optional property to retrieve the error message from if the target is that value</param>
        public StringNotEqualTo(string invalidStringPropertyName, string? errorMessagePropertyName = null)
        {
            m_InvalidStringPropertyName = invalidStringPropertyName;
            m_ErrorMessagePropertyName = errorMessagePropertyName;
        }

        /// <summary>
        /// Validation method
        /// </summary>
        /// <param name="value">The value of the property that the annotation is being used on</param>
        /// <param name="validationContext">The properties of the instance of the object that is being validated</param>
        /// <returns>Whether the property is valid based on the validation logic</returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // A missing or non-string comparison property is treated as an error, not as a pass.
            if (validationContext.GetPropertyValue(m_InvalidStringPropertyName) is not string invalidString || value?.ToString() == invalidString)
            {
                // When a message property is named, its text is used even if it is null.
                var errorMessage = m_ErrorMessagePropertyName is not null ? validationContext.GetPropertyValue(m_ErrorMessagePropertyName) as string : this.FormatErrorMessage(validationContext.DisplayName);
                return new ValidationResult(errorMessage, [validationContext.DisplayName]);
            }
            return ValidationResult.Success;
        }
    }

    /// <summary>
    /// Attribute for annotation to ensure that a property is greater than another
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class GreaterThanPropertyAttribute : ValidationAttribute
    {
        private readonly string m_propertyName;
        private readonly string? m_ConditionPropertyName;
        private readonly bool m_ErrorOnEquality;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="propertyName">The name of the object property that the target should be greater than</param>
        /// <param name="errorOnEquality">Whether an error in the validity of the target should be flagged when it is equal to the inequality target</param>
        /// <param name="conditionalBoolPropertyName">Optional property name to a conditional variable that should determine whether the validation needs to take place</param>
        public GreaterThanPropertyAttribute(string propertyName, bool errorOnEquality, string? conditionalBoolPropertyName = null)
        {
            m_propertyName = propertyName;
            m_ConditionPropertyName = conditionalBoolPropertyName;
            m_ErrorOnEquality = errorOnEquality;
        }

        /// <summary>
        /// Validation method
        /// </summary>
        /// <param name="value">The value of the property that the annotation is being used on</param>
        /// <param name="validationContext">The properties of the instance of the object that is being validated</param>
        /// <returns>Whether the property is valid based on the validation logic</returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (validationContext.CheckValidationIsEnabled(m_ConditionPropertyName))
            {
                if (value is not null && !string.IsNullOrEmpty(value.ToString()))
                {
                    var propertyValue = validationContext.GetPropertyValue(m_propertyName);

                    if (propertyValue is not null)
                    {
                        // Both sides are compared as decimals parsed from their text; if either
                        // fails to parse the check passes.
                        if (decimal.TryParse($"{propertyValue}", out decimal propertyValueDecimal) && decimal.TryParse($"{value}", out decimal valueDecimal))
                        {
                            // With errorOnEquality the value must be strictly greater, e.g. 5
                            // against 5 fails; without it only a smaller value fails.
                            if (m_ErrorOnEquality && valueDecimal <= propertyValueDecimal)
                            {
                                return new ValidationResult(this.FormatErrorMessage(validationContext.DisplayName), [validationContext.DisplayName]);
                            }
                            if (valueDecimal < propertyValueDecimal)
                            {
                                return new ValidationResult(this.FormatErrorMessage(validationContext.DisplayName), [validationContext.DisplayName]);
                            }
                        }
                    }
                }
            }
            return ValidationResult.Success;
        }
    }

    /// <summary>
    /// Attribute for annotation to ensure that a property is within a defined range, but this range is only checked if a given property validity returns true.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class ConditionalRangeAttribute : ValidationAttribute
    {
        private readonly string m_ConditionPropertyName;
        private readonly double m_MinValue;
        private readonly double m_MaxValue;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="minValue">The minimum value of the range in which the attached property should lie</param>
        /// <param name="maxValue">The maximum value of the range in which the attached property should lie</param>
        /// <param name="conditionalBoolPropertyName">The conditional value that dictates if the range validation is checked</param>
        public ConditionalRangeAttribute(double minValue, double maxValue, string conditionalBoolPropertyName)
        {
            m_ConditionPropertyName = conditionalBoolPropertyName;
            m_MinValue = minValue;
            m_MaxValue = maxValue;
        }

        /// <summary>
        /// Overload to convert decimal values to a double
        /// </summary>
        /// <param name="minValue">The minimum value that the attachment property should be greater than</param>
        /// <param name="maxValue">The maximum value that the attachment property should be less than</param>
        public ConditionalRangeAttribute(decimal minValue, decimal maxValue, string conditionalBoolPropertyName) : this(Convert.ToDouble(minValue), Convert.ToDouble(maxValue), conditionalBoolPropertyName)
        { }

        /// <summary>
        /// Overload to convert integer values to a double
        /// </summary>
        /// <param name="minValue">The minimum value that the attachment property should be greater than</param>
        /// <param name="maxValue">The maximum value that the attachment property should be less than</param>
        public ConditionalRangeAttribute(int minValue, int maxValue, string conditionalBoolPropertyName) : this(Convert.ToDouble(minValue), Convert.ToDouble(maxValue), conditionalBoolPropertyName)
        { }

        /// <summary>
        /// Validation method
        /// </summary>
        /// <param name="value">The value of the property that the annotation is being used on</param>
        /// <param name="validationContext">The properties of the instance of the object that is being validated</param>
        /// <returns>Whether the property is valid based on the validation logic</returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (validationContext.CheckValidationIsEnabled(m_ConditionPropertyName))
            {
                if (value is not null && !string.IsNullOrEmpty(value.ToString()))
                {
                    // Values that do not parse as a double pass; only parsed numbers are held to
                    // the range.
                    if (double.TryParse(value.ToString(), out double valueDouble))
                    {
                        // Both bounds are inclusive, e.g. with 0 and 10 the values 0 and 10 pass
                        // and 10.5 fails.
                        if (valueDouble < m_MinValue || valueDouble > m_MaxValue)
                        {
                            return new ValidationResult(this.FormatErrorMessage(validationContext.DisplayName), [validationContext.DisplayName]);
                        }
                    }
                }
            }
            return ValidationResult.Success;
        }
    }

    /// <summary>
    /// Attribute for validating each item in a collection of type T, where type T is a validatable class.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class ValidateEachItemAttribute : ValidationAttribute
    {
        /// <summary>
        /// Validation method
        /// </summary>
        /// <param name="value">The value of the property that the annotation is being used on</param>
        /// <param name="validationContext">The properties of the instance of the object that is being validated</param>
        /// <returns>Whether the property is valid based on the validation logic</returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value != null)
            {
                if (value is IEnumerable collection)
                {
                    var success = true;
                    // Every item is validated, not just up to the first failure, so all failures
                    // are collected.
                    foreach (var item in collection)
                    {
                        ValidationContext itemContext = new(item);
                        // Results gather in a field on the attribute instance and are never
                        // cleared, so they build up over calls.
                        var propertyValid = Validator.TryValidateObject(item, itemContext, validationResults, true);
                        success = success && propertyValid;
                    }
                    if (!success)
                    {
                        return new ValidationResult(this.FormatErrorMessage(validationContext.DisplayName), [validationContext.DisplayName]);
                    }
                }
            }
            return ValidationResult.Success;
        }

        /// <summary>
        /// Container for any validation results that failed during validation of the whole collection
        /// </summary>
        protected readonly List<ValidationResult> validationResults = [];

    }

    /// <summary>
    /// Attribute for annotation to ensure a property is valid if another boolean property is true
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class ConditionalRequiredAttribute : ValidationAttribute
    {
        private readonly string m_BooleanPropertyName;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="booleanPropertyName">The name of the boolean property that should dictate whether the validation should be successful</param>
        public ConditionalRequiredAttribute(string booleanPropertyName)
        {
            m_BooleanPropertyName = booleanPropertyName;
        }

        /// <summary>
        /// Validation method
        /// </summary>
        /// <param name="value">The value of the property that the annotation is being used on</param>
        /// <param name="validationContext">The properties of the instance of the object that is being validated</param>
        /// <returns>Whether the property is valid based on the validation logic</returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // A null or non-boolean condition property throws instead of returning a validation
            // failure.
            if (!bool.TryParse(validationContext.GetPropertyValue(m_BooleanPropertyName, true).ToString(), out bool validationNeeded))
            {
                throw new ArgumentException("Property '" + m_BooleanPropertyName + "' was not a valid boolean property");
            }
            if (validationNeeded)
            {
                // Only null or empty text fails; whitespace counts as a value.
                if (value == null || string.IsNullOrEmpty(value.ToString()))
                {
                    return new ValidationResult(this.FormatErrorMessage(validationContext.DisplayName), [validationContext.DisplayName]);
                }
            }

            return ValidationResult.Success;
        }
    }

    /// <summary>
    /// Attribute for annotation to ensure the property of the attachment is unique in a given property collection
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class VerifyUniqueStringAttribute : ValidationAttribute
    {
        private readonly string m_CollectionPropertyName;
        private IEqualityComparer<string> m_StringComparer;
        private readonly bool m_ErrorOnEmptyCollection = true;
        private readonly string? m_ErrorMessagePropertyName;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="collectionPropertyName">The name of the property that contains the collection to target</param>
        /// <param name="errorOnEmptyCollection">Whether the validation should fail if the target collection is empty or null</param>
        /// <param name="errorMessagePropertyName">(Optional) The name of a property whose value is the error message if this validations fails</param>
        /// <param name="ignoreCase">(Optional) Whether to be case-insensitive</param>
        public VerifyUniqueStringAttribute(string collectionPropertyName, bool errorOnEmptyCollection = true, string? errorMessagePropertyName = null, bool ignoreCase = true)
        {
            m_CollectionPropertyName = collectionPropertyName;
            m_ErrorOnEmptyCollection = errorOnEmptyCollection;
            m_ErrorMessagePropertyName = errorMessagePropertyName;
            // Matching is case-insensitive unless turned off.
            if(ignoreCase)
            {
                m_StringComparer = StringComparer.OrdinalIgnoreCase;
            }
            else
            {
                m_StringComparer = StringComparer.Ordinal;
            }
        }

        /// <summary>
        /// Validation method
        /// </summary>
        /// <param name="value">The value of the property that the annotation is being used on</param>
        /// <param name="validationContext">The properties of the instance of the object that is being validated</param>
        /// <returns>Whether the property is valid based on the validation logic</returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value is not null && !string.IsNullOrEmpty(value.ToString()))
            {
                var collection = validationContext.GetPropertyValue(m_CollectionPropertyName) as IEnumerable<string>;
                // With errorOnEmptyCollection a null collection throws; otherwise a null
                // collection means the value is unique.
                if (collection is null && m_ErrorOnEmptyCollection)
                {
                    throw new ArgumentException("Property '" + m_CollectionPropertyName + "' was null");
                }

                string? errorMessage = null;
                if (m_ErrorMessagePropertyName != null){
                    var errorMessagePropInfo = validationContext.ObjectType.GetProperty(m_ErrorMessagePropertyName);
                    if (errorMessagePropInfo != null)
                    {
                        errorMessage = errorMessagePropInfo.GetValue(validationContext.ObjectInstance) as string;
                    }
                }

                // The value is cast to string, so this attribute only suits string properties.
                if (collection is not null && collection.Contains((string)value, m_StringComparer))
                {
                    // A blank message from the message property falls back to the attribute's own
                    // message.
                    if (string.IsNullOrWhiteSpace(errorMessage))
                    {
                        errorMessage = this.FormatErrorMessage(validationContext.DisplayName);
                    }
                    return new ValidationResult(errorMessage, [validationContext.DisplayName]);
                }
            }
            return ValidationResult.Success;
        }
    }

    /// <summary>
    /// Attribute for annotation to ensure the property of the attachment is unique in a given property collection
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class VerifyUniqueDirectoryAttribute : ValidationAttribute
    {
        private readonly string m_CollectionPropertyName;
        private readonly bool m_ErrorOnEmptyCollection = true;
        private readonly string? m_ErrorMessagePropertyName;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="collectionPropertyName">The name of the property that contains the collection to target</param>
        /// <param name="errorOnEmptyCollection">Whether the validation should fail if the target collection is empty or null</param>
        /// <param name="errorMessagePropertyName">(Optional) The name of a property whose value is the error message if this validations fails</param>
        public VerifyUniqueDirectoryAttribute(string collectionPropertyName, bool errorOnEmptyCollection = true, string? errorMessagePropertyName = null)
        {
            m_CollectionPropertyName = collectionPropertyName;
            m_ErrorOnEmptyCollection = errorOnEmptyCollection;
            m_ErrorMessagePropertyName = errorMessagePropertyName;
        }

        /// <summary>
        /// Validation method
        /// </summary>
        /// <param name="value">The value of the property that the annotation is being used on</param>
        /// <param name="validationContext">The properties of the instance of the object that is being validated</param>
        /// <returns>Whether the property is valid based on the validation logic</returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value is not null && !string.IsNullOrEmpty(value.ToString()))
            {
                var collection = validationContext.GetPropertyValue(m_CollectionPropertyName) as IEnumerable<string>;
                if (collection is null && m_ErrorOnEmptyCollection)
                {
                    throw new ArgumentException("Property '" + m_CollectionPropertyName + "' was null");
                }

                string? errorMessage = null;
                if (m_ErrorMessagePropertyName != null)
                {
                    var errorMessagePropInfo = validationContext.ObjectType.GetProperty(m_ErrorMessagePropertyName);
                    if (errorMessagePropInfo != null)
                    {
                        errorMessage = errorMessagePropInfo.GetValue(validationContext.ObjectInstance) as string;
                    }
                }

                // Paths are compared after normalising, so different spellings of the same folder
                // count as duplicates; null entries are skipped.
                if (collection is not null && collection.Any(x => x?.NormalisePath() == value.ToString().NormalisePath()))
                {
                    if (string.IsNullOrWhiteSpace(errorMessage))
                    {
                        errorMessage = this.FormatErrorMessage(validationContext.DisplayName);
                    }
                    return new ValidationResult(errorMessage, [validationContext.DisplayName]);
                }
            }
            return ValidationResult.Success;
        }
    }
}
