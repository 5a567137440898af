/*
 * Format string for year-month-day dates with 24-hour time to the second.
 */
namespace Utilities.Constants
{
    public static class DateFormats
    {
        public static string ShortDateFormat
        {
            get { return "yyyy-MM-dd HH:mm:ss"; }
        }
    }
}
