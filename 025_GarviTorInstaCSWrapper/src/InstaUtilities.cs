/*
 * Parses Insta camera file names into capture type, date/time and file index, using one shared
 * regex built from the lens tags in InstaConstants. GetFileIndexFromFilePath wraps
 * GetInfoFromFilePath and collapses any failure to -1.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Globalization;

namespace GarviTor.Insta.CSWrapper
{
    // Camera file type
    public enum InstaCameraFileType { Unknown, Video, Image };


    public static class InstaUtilities
    {
        #region Fields


        static string s_VideoID = "VID", s_ImageID = "IMG";
        static string s_TypeGroup = "type", s_DateGroup = "date", s_TimeGroup = "time", s_LensGroup = "lens", s_IndexGroup = "index";
        /// <summary>
        /// Anchored only at the start, so anything after the three index digits is ignored. The
        /// lens group includes its own underscores, so no separator comes before the index group.
        /// For example, VID_, then 8 date digits, _, 6 time digits, _10_ and 042 gives index 42.
        /// </summary>
        static Regex s_FileNameRegex = new Regex($"^(?<{s_TypeGroup}>{s_VideoID}|{s_ImageID})_(?<{s_DateGroup}>\\d{{8}})_(?<{s_TimeGroup}>\\d{{6}})(?<{s_LensGroup}>{InstaConstants.FrontOrLeftVideoFileID}|{InstaConstants.RearOrRightVideoFileID})(?<{s_IndexGroup}>\\d{{3}})");


        #endregion


        #region Interface functions


        // Retrieves the indexing and date/time information from an Insta file path
        public static bool GetInfoFromFilePath(string filePath,
                                               out int fileIndex,
                                               out DateTime fileDateAndTime,
                                               out InstaCameraFileType fileType,
                                               out string errorMessage)
        {
            // Match the filename to a regular expression
            Match match = s_FileNameRegex.Match(Path.GetFileNameWithoutExtension(filePath));

            // Grab and process match groups
            fileIndex = -1;
            fileDateAndTime = DateTime.MinValue;
            fileType = InstaCameraFileType.Unknown;

            // Match.Success is never read. For a name that doesn't fit, the groups hold no digits,
            // so Int32.Parse throws and the catch returns false with the defaults set above still
            // in place.
            try
            {
                fileIndex = Int32.Parse(match.Groups[s_IndexGroup].Value);

                // The date and time digits are joined into one 14-digit string and read with the
                // invariant culture. Digits that form no real date, such as month 13, also throw
                // into the catch.
                fileDateAndTime = DateTime.ParseExact(match.Groups[s_DateGroup].Value + match.Groups[s_TimeGroup].Value,
                                                      "yyyyMMddHHmmss",
                                                      CultureInfo.InvariantCulture);

                string fileTypeMatch = match.Groups[s_TypeGroup].Value;

                if (fileTypeMatch == s_VideoID)
                {
                    fileType = InstaCameraFileType.Video;
                }
                else if (fileTypeMatch == s_ImageID)
                {
                    fileType = InstaCameraFileType.Image;
                }

                errorMessage = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = "Error trying to parse information from Insta file name: " + ex.Message + ".";
                return false;
            }
        }


        // Attempts to obtain the Insta file index from a file on the filesystem
        public static int GetFileIndexFromFilePath(string filePath)
        {
            bool succeeded = GetInfoFromFilePath(filePath,
                                                 out int fileIndex,
                                                 out DateTime fileDateAndTime,
                                                 out InstaCameraFileType fileType,
                                                 out string errorMessage);

            // The date, type and message are discarded, and -1 signals that parsing failed.
            return succeeded ? fileIndex : -1;
        }


        #endregion
    }
}
