/*
 * Each property returns a fixed English literal, so the consent form's texts stay the same
 * whatever the current culture.
 */
namespace GDPR.Ux.Properties
{
    /// <summary>
    /// The consent form's texts.
    /// </summary>
    public static class Resources
    {
        public static string OptIn_Header => "Customer Experience Improvement Program";

        /// <summary>
        /// Holds a {0} placeholder, so it must go through string.Format before it is displayed.
        /// </summary>
        public static string OptIn_Message => "Help us improve {0}: share anonymous usage data with us.";

        public static string OptIn_LearnMore => "Learn more";

        public static string OptIn_Yes => "Yes, I want to take part";

        public static string OptIn_No => "No, thank you";

        public static string OptIn_Submit => "Submit";

        public static string OptIn_Cancel => "Cancel";
    }
}
