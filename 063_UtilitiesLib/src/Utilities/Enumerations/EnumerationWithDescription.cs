/*
 * Pairs a boxed enum value with a display string and offers an equality check on either part.
 */
using System;

namespace Utilities.Enumerations
{
    public class EnumerationWithDescription
    {
        public string Description { get; set; }
        public Enum Enumeration { get; set; }

        public EnumerationWithDescription(Enum enumeration, string description)
        {
            Enumeration = enumeration;
            Description = description;
        }

        public bool EnumerationEquals(Enum enumeration)
        {
            // Enum.Equals is true only for the same enum type and value; a null Enumeration throws
            // here.
            return Enumeration.Equals(enumeration);
        }

        public bool DescriptionEquals(string description)
        {
            // Ordinal, case-sensitive comparison.
            return Description == description;
        }
    }
}
