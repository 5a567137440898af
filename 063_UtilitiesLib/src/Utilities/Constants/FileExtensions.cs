/*
 * File extension strings for text and CSV files, each including its leading dot.
 */
namespace Utilities.Constants
{
    public static class FileExtensions
    {
        public static string TXT
        {
            get { return ".txt"; }
        }

        public static string CSV
        {
            get { return ".csv"; }
        }
    }
}
