using System;
using System.Globalization;
using System.Linq;

namespace UtilitiesLib.Parsers
{
    /// <summary>
    /// Used to parse date times from strings based on DateTime's internal ToString formats.
    /// There is one allowed wildcard character, but only one wildcard and it must be at the start
    /// or at the end of the dateFormat.
    /// </summary>
    public class DateTimeFromStringParser
    {
        /// <summary>
        /// Every format character must appear here; '*' is the wildcard, and it is checked
        /// separately for count and position.
        /// </summary>
        public char[] AllowedCharacters { get; } = new char[] 
        {
            'd',
            'h',
            'H',
            'm',
            'M',
            's',
            't',
            'y',
            ':',
            '/',
            '-',
            ' ',
            '_',
            '*'
        };

        private const char s_WildcardCharacter = '*';
        private readonly string s_WildcardCharString = char.ToString(s_WildcardCharacter);
        /// <summary>
        /// Built from the length constant so the message stays in step with the check.
        /// </summary>
        private readonly string s_TooShortMessage = $"Date format must be at least {s_MinFormatLength} characters long.";
        private const string s_DefaultExampleText = "Date format invalid.";

        private const int s_MinFormatLength = 6;

        private const string s_OnlyAllowedCharacters = "Date format contains invalid characters";
        private const string s_OnlyOneWildcardAllowed = "Only one * is allowed.";
        private const string s_WildcardInWrongPlace = "The * must be at either the beginning or end.";

        /// <summary>
        /// Parses a date based upon the date format. You must be careful with the wildcards
        /// as they but exclusively either at the start or end of the dateFormat, however there is only one.
        /// They act to negate all preceding or following characters frm the dateString.
        /// </summary>
        /// <param name="dateString"></param>
        /// <param name="dateFormat"></param>
        /// <returns></returns>
        public DateTime? ParseDate(string dateString, string dateFormat)
        {
            // Validation throws rather than returning null, so null from this method always means
            // a valid format that did not match.
            if (!ValidateFormatString(dateFormat, out string error))
            {
                throw new FormatException(error);
            }

            // Without a wildcard the whole string must match the format exactly.
            if (!dateFormat.Contains(s_WildcardCharacter))
            {
                if (ParseDate(dateString, dateFormat, out DateTime output))
                {
                    return output;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                // The way this works is that we attempt each combination of dateString and dateFormat
                // since one of them may match. If we find one, then it will return that date.
                // if none succeed then null will be returned.
                var formatWithoutWildcard = dateFormat.Replace(s_WildcardCharString, string.Empty);

                // These are just used to turn the int into the mask that is applied to the dateString.
                Func<string, int, string> splitter;
                if (dateFormat.StartsWith(s_WildcardCharString))
                {
                    // Leading wildcard: tries the last i characters, so trailing text must be the
                    // date.
                    splitter = (x, i) => x.Substring(x.Length - i, i);
                }
                else
                {
                    // Trailing wildcard: tries the first i characters, so leading text must be the
                    // date.
                    splitter = (x, i) => x.Substring(0, i);
                }

                // Tries lengths from the full length downwards and returns the longest slice that parses; for
                // "2021-03-04 notes" with "yyyy-MM-dd*" the first 10 characters match.
                for (int i = dateString.Length; i > 0; i--)
                {
                    if (ParseDate(splitter(dateString, i), formatWithoutWildcard, out DateTime date))
                    {
                        return date;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Attempts to parse the dateString using the given dateFormat. ParsedDate will be returned
        /// as DateTime.MinValue if the method returns false (invalid conversion).
        /// </summary>
        /// <param name="dateString"></param>
        /// <param name="dateFormat"></param>
        /// <param name="parsedDate"></param>
        /// <returns></returns>
        private bool ParseDate(string dateString, string dateFormat, out DateTime parsedDate)
        {
            // Invariant culture keeps separators and month names independent of the machine's
            // locale.
            return DateTime.TryParseExact(dateString, dateFormat, CultureInfo.InvariantCulture,
                DateTimeStyles.None, out parsedDate);
        }

        /// <summary>
        /// Returns whether the given format string matches the constraints of the DateFormatter.
        /// If the string is invalid, then errorMessage will be populated with the error as a string.
        /// </summary>
        /// <param name="formatString"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public bool ValidateFormatString(string formatString, out string errorMessage)
        {
            // Check for valid length
            if (formatString.Length < s_MinFormatLength)
            {
                // Checked before anything else; a null format throws here instead of returning
                // false.
                errorMessage = s_TooShortMessage;
                return false;
            }

            // Check it only has correct characters
            if (formatString.Any(x => !AllowedCharacters.Contains(x)))
            {
                errorMessage = s_OnlyAllowedCharacters;
                return false;
            }

            // Check it only has one wildcard
            if (formatString.Count(x => x == s_WildcardCharacter) > 1)
            {
                errorMessage = s_OnlyOneWildcardAllowed;
                return false;
            }

            // Check to see if the wildcard isn't at the end or begining
            if (formatString.Contains(s_WildcardCharacter) &&
                    !formatString.StartsWith(s_WildcardCharString) && !formatString.EndsWith(s_WildcardCharString))
            {
                errorMessage = s_WildcardInWrongPlace;
                return false;
            }

            // Check to see if can be parsed into a DateTime
            try
            {
                // Formatting the current time with the format catches patterns that the character
                // check allows but .NET rejects.
                DateTime.Now.ToString(formatString);
                errorMessage = string.Empty;
                return true;
            }
            catch (FormatException)
            {
                errorMessage = s_DefaultExampleText;
                return false;
            }
        }
    }
}
