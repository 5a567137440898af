/*
 * Supplies DataAnnotations validation attributes for view-model properties, covering numbers, IP
 * and email addresses, file and folder names, folder write access and file presence. Each
 * attribute works on the value's string form and lets null or empty values pass, so only filled-in
 * fields are checked. Several take the name of a condition property and test nothing unless
 * validationContext.CheckValidationIsEnabled reports it enabled. A failure returns the formatted
 * error message and the display name as the member name, which ties the error to that field.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Utilities.Extensions;
using UtilitiesLib.Extensions;
using Utilities.Directories;
using System.IO;

namespace UserInterfaceLibrary.MVVMComponents
{
    [AttributeUsage(AttributeTargets.All)]
    public class IsDoubleAttribute : ValidationAttribute
    {
        /// <summary>
        /// This holds the name of the condition property; null is passed straight to
        /// CheckValidationIsEnabled.
        /// </summary>
        private readonly string m_ConditionPropertyName;

        public IsDoubleAttribute(string conditionalBoolPropertyName = null)
        {
            this.m_ConditionPropertyName = conditionalBoolPropertyName;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            double a;

            // Success is returned without parsing when the condition is off, the value is null or
            // its text is empty. Otherwise double.TryParse uses the current culture's number
            // format, and whitespace-only text fails.
            if (validationContext.CheckValidationIsEnabled(this.m_ConditionPropertyName) && value != null && !string.IsNullOrEmpty(value.ToString()) && !double.TryParse(value.ToString(), out a))
                return new ValidationResult(FormatErrorMessage(validationContext.DisplayName), new[] { validationContext.DisplayName });
            return ValidationResult.Success;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class IsIntAttribute : ValidationAttribute
    {
        private readonly string m_ConditionPropertyName;

        public IsIntAttribute(string conditionalBoolPropertyName = null)
        {
            this.m_ConditionPropertyName = conditionalBoolPropertyName;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            int a;

            // int.TryParse rejects decimals and values beyond the Int32 range, so "3.0" and
            // "3000000000" both fail.
            if (validationContext.CheckValidationIsEnabled(this.m_ConditionPropertyName) && value != null && !string.IsNullOrEmpty(value.ToString()) && !int.TryParse(value.ToString(), out a))
                return new ValidationResult(FormatErrorMessage(validationContext.DisplayName), new[] { validationContext.DisplayName });
            return ValidationResult.Success;
        }
    }
    [AttributeUsage(AttributeTargets.All)]
    public class IsValidIPAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // There is no condition property here, so every non-empty value goes through
            // IsValidIPAddress.
            if (value != null && !string.IsNullOrEmpty(value.ToString()) && !value.ToString().IsValidIPAddress())
                return new ValidationResult(FormatErrorMessage(validationContext.DisplayName), new[] { validationContext.DisplayName });
            return ValidationResult.Success;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class IsValidEmailAttribute : ValidationAttribute
    {
        private readonly char m_Delimiter;

        /// <summary>
        /// The default '\0' means a single address; any other character makes the value be checked
        /// as a list using that delimiter.
        /// </summary>
        public IsValidEmailAttribute(char delimiter = '\0')
        {// Pass the delimiter for a list of email addresses
            m_Delimiter = delimiter;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value != null && !string.IsNullOrEmpty(value.ToString()))
            {
                if (m_Delimiter == '\0')
                {
                    if (!value.ToString().IsValidEmailAddress())
                        return new ValidationResult(FormatErrorMessage(validationContext.DisplayName), new[] { validationContext.DisplayName });
                    return ValidationResult.Success;
                }
                else
                {
                    // A valid list falls through to the success return below.
                    if (!value.ToString().IsValidEmailAddressList(m_Delimiter))
                        return new ValidationResult(FormatErrorMessage(validationContext.DisplayName), new[] { validationContext.DisplayName });

                }
            }
            return ValidationResult.Success;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class IsValidFileNameAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // There is no condition property here either, so every non-empty value goes through
            // IsValidFileName.
            if (value != null && !string.IsNullOrEmpty(value.ToString()) && !value.ToString().IsValidFileName())
                return new ValidationResult(FormatErrorMessage(validationContext.DisplayName), new[] { validationContext.DisplayName });
            return ValidationResult.Success;
        }
    }
    [AttributeUsage(AttributeTargets.All)]
    public class IsValidFolderNameAttribute : ValidationAttribute
    {
        private readonly string m_ConditionPropertyName;

        public IsValidFolderNameAttribute(string conditionalBoolPropertyName = null)
        {
            this.m_ConditionPropertyName = conditionalBoolPropertyName;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The value is checked by IsValidFolderName only while the condition property allows
            // it.
            if (validationContext.CheckValidationIsEnabled(this.m_ConditionPropertyName) && value != null && !string.IsNullOrEmpty(value.ToString()) && !value.ToString().IsValidFolderName())
                return new ValidationResult(FormatErrorMessage(validationContext.DisplayName), new[] { validationContext.DisplayName });
            return ValidationResult.Success;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class DoesDirectoryHaveWritePermissionsAttribute : ValidationAttribute
    {
        private readonly string m_ConditionPropertyName;

        public DoesDirectoryHaveWritePermissionsAttribute(string conditionalBoolPropertyName = null)
        {
            this.m_ConditionPropertyName = conditionalBoolPropertyName;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // A path with no folder behind it passes, so only existing folders that lack write
            // permission fail.
            if (validationContext.CheckValidationIsEnabled(this.m_ConditionPropertyName) && value != null && !string.IsNullOrEmpty(value.ToString()) && Directory.Exists(value.ToString()) && !Directories.DoesDirectoryHaveWritePermissions(value.ToString()))
                return new ValidationResult(FormatErrorMessage(validationContext.DisplayName), new[] { validationContext.DisplayName });
            return ValidationResult.Success;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class FileExistsAttribute : ValidationAttribute
    {
        /// <summary>
        /// When true, a file that already exists fails; when false, a file that does not exist
        /// fails.
        /// </summary>
        bool m_ErrorOnExists;

        /// <summary>
        /// The default of false means the attribute requires the file to exist.
        /// </summary>
        public FileExistsAttribute(bool errorOnExists = false)
        {
            this.m_ErrorOnExists = errorOnExists;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value != null && !string.IsNullOrEmpty(value.ToString()))
            {
                // The two branches are exact opposites. For example, with m_ErrorOnExists false, a
                // value fails exactly when DoesFileExist returns false for it.
                if ((m_ErrorOnExists && value.ToString().DoesFileExist()) || (!m_ErrorOnExists && !value.ToString().DoesFileExist()))
                    return new ValidationResult(FormatErrorMessage(validationContext.DisplayName), new[] { validationContext.DisplayName });

            }
            return ValidationResult.Success;
        }
    }
}
