/*
 * Supplies fixed values for recognising Insta camera files: accepted video extensions, taken from
 * FileTypeUtilities, and the lens tags that appear in file names.
 */
using GarviTor.General.FileHandling;
using System.Collections.Generic;

namespace GarviTor.Insta.CSWrapper
{
    public static class InstaConstants
    {
        #region Fields


        public static List<string> VideoFileExtensions { get;} = new List<string>() { FileTypeUtilities.INSVFileExtension,
                                                                                      FileTypeUtilities.MP4FileExtension };


        public static string FrontOrLeftVideoFileID { get;} = "_00_";


        public static string RearOrRightVideoFileID { get; } = "_10_";


        /// <summary>
        /// A dual-channel video is identified by the same "_00_" tag as a front/left lens video.
        /// </summary>
        public static string DualChannelVideoFileID { get; } = FrontOrLeftVideoFileID;


        #endregion
    }
}
