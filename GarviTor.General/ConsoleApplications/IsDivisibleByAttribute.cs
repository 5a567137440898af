using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace GarviTor.General.ConsoleApplications
{
    /// <summary>
    /// Accepts an option value that is a whole number divisible by the divisor (an empty value is
    /// left to the option's other rules).
    /// </summary>
    public class IsDivisibleByAttribute : ValidationAttribute
    {
        private readonly int m_Divisor;

        public IsDivisibleByAttribute(int divisor)
        {
            m_Divisor = divisor;
        }

        public override bool IsValid(object value)
        {
            if (value == null || (value is string text && string.IsNullOrEmpty(text)))
            {
                return true;
            }

            if (!long.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out long number))
            {
                return false;
            }

            return m_Divisor != 0 && number % m_Divisor == 0;
        }
    }
}
