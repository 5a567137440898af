using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using GarviTor.Utilities.Collections;
using GarviTor.Utilities.FileHandling;
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace GarviTor.Vision
{
    /// <summary> Utilities for e100 raw .jpg files. </summary>
    public static class RawVisionFileUtilities
    {
        /// <summary> The jpg file extension. </summary>
        public static string ImageFileExtension => @".jpg";

       /// <summary> The id for the forward facing lens. </summary>
       public static char ForwardFileId => 'F';

        /// <summary> The id for the rearward facing lens. </summary>
        public static char RearwardFileId => 'R';

        /// <summary> Gets the lens identifiers. </summary>
        /// <value> The input file lens i ds. </value>
        private static char[] InputFileLensIDs => new[] { ForwardFileId, RearwardFileId };

        // V1 images have names of form <20yymmdd HH_MM_SS_UUU>F.jpg or PreparedImages_<20yymmdd HH_MM_SS_UUU>F.jpg
        // V2 images have names of form <hash-string>_img_<scan index>_<file index>F.jpg
        // V3 images have names of form <scan index>_F_<1msec file index>.jpg
        // F is assumed to be the id of the file.

        /// <summary> The date time string format V1 format. </summary>
        private const string s_V1DateTimeStringFormat = "yyMMdd HH_mm_ss_fff";

        /// <summary> Length of the date time on V1 version image file. </summary>
        private static readonly int s_V1DateTimeLength = s_V1DateTimeStringFormat.Length;

        /// <summary> Values that represent Rotations. </summary>
        public enum Rotations
        {
            /// <summary> Describes a zero entity. </summary>
            [Description("0°")]
            Zero = 0,
            /// <summary> Describes a ninety entity. </summary>
            [Description("90°")]
            Ninety = 1,
            /// <summary> Describes a one eigthy entity. </summary>
            [Description("180°")]
            OneEigthy = 2,
            /// <summary> Describes a two seventy entity. </summary>
            [Description("270°")]
            TwoSeventy = 3
        };


        /// <summary> Query if the file has a stripable format - V1, V2 or V3 type. </summary>
        /// <param name="filePath"> Full pathname of the file. </param>
        /// <returns> true if stringable format, false if not. </returns>
        public static bool HasStripableFormat(string filePath) =>
            HasV3FormatName(filePath) || HasV2FormatName(filePath) || HasV1FormatName(filePath);

        /// <summary> Query if the file name has the V3 format. </summary>
        /// <param name="filePath"> Full pathname of the file. </param>
        /// <returns> true if V3 format, false if not. </returns>
        public static bool HasV3FormatName(string filePath) =>
            GetV3ImageNameInformation(filePath, out _, out _, out _, out _);

        /// <summary> Query if the file name has the V2 format. </summary>
        /// <param name="filePath"> Full pathname of the file. </param>
        /// <returns> true if V2 format, false if not. </returns>
        public static bool HasV2FormatName(string filePath) =>
            GetV2ImageNameInformation(filePath, out _, out _, out _, out _);

        /// <summary> Query if the file name has the V1 format. </summary>
        /// <param name="filePath"> Full pathname of the file. </param>
        /// <returns> true if V1 format, false if not. </returns>
        public static bool HasV1FormatName(string filePath) =>
            GetV1ImageNameInformation(filePath, out _, out _, out _, out _);

        /// <summary> Strip the filenames and optionally rotate all jpg images in a folder. </summary>
        /// <param name="inputFolder">     The input folder. </param>
        /// <param name="outputFolder">     The output folder. </param>
        /// <param name="includeForward"> Include forward facing images. </param>
        /// <param name="forwardRotation"> The Rotation to apply to the forward facing images. </param>
        /// <param name="includeRearward"> Include rearward facing images. </param>
        /// <param name="rearwardRotation">   The Rotation to apply to the rearward facing images. </param>
        /// <param name="errorMessage">       [out] Message describing the error. </param>
        /// <returns> true if it succeeds, false if it fails. </returns>
        public static bool StripAndOptionallyRotateAllFilesInFolder(
            string       inputFolder,
            string       outputFolder,
            bool         includeForward,
            Rotations    forwardRotation,
            bool         includeRearward,
            Rotations    rearwardRotation,
            out string   errorMessage)
        {
            // The whole run sits inside one try, so a failure on any single file stops the
            // remaining files and reports one error, leaving the files already copied in place.
            try
            {
                // Sanity check
                if (!includeForward && !includeRearward)
                {
                    errorMessage = "Select to include files from at least one lens.";
                    return false;
                }

                // Get a list of the jpg files in the folder
                var jpgFiles = Directory.EnumerateFiles(inputFolder).Where(x => Path.GetExtension(x).ToLower() == ImageFileExtension).ToList();
                if (jpgFiles.IsNullOrEmpty())
                {
                    errorMessage = "No jpg files in folder.";
                    return false;
                }

                var numStrippedAndCopied = 0;

                // Created only after the input checks pass, so a run that finds nothing to do
                // leaves no empty output folder.
                Directory.CreateDirectory(outputFolder);

                foreach (var jpgFile in jpgFiles)
                {
                    // check it has a valid V1, V2 or V3 format format
                    if (HasStripableFormat(jpgFile))
                    {
                        // Both lens tests use else-if, so a file is copied at most once even when
                        // both lenses are selected.
                        if (includeForward && HasForwardImageIdentifier(jpgFile) && IsValidRawFile(jpgFile, out _))
                        {
                            // The enum values 0 to 3 are the same numbers as RotateNoneFlipNone,
                            // Rotate90, Rotate180 and Rotate270 in RotateFlipType, so the cast
                            // keeps the meaning.
                            StripAndOptionallyRotateFile(jpgFile, outputFolder, (RotateFlipType)forwardRotation);
                            numStrippedAndCopied++;
                        }
                        else if (includeRearward && HasRearwardImageIdentifier(jpgFile) && IsValidRawFile(jpgFile, out _))
                        {
                            StripAndOptionallyRotateFile(jpgFile,  outputFolder, (RotateFlipType)rearwardRotation);
                            numStrippedAndCopied++;
                        }
                    }
                }

                // Sanity check
                if (numStrippedAndCopied < 1)
                {
                    // Returned when files exist but none match a known name format with a selected
                    // lens that also passes the jpeg and name checks.
                    errorMessage = "No file names of the correct format found.";
                    return false;
                }

                errorMessage = "";
                return true;
            }
            catch (Exception e)
            {
                errorMessage = $"Exception attempting to strip file names ({e.Message}).";
                return false;
            }
        }

        /// <summary> Strips and optionally rotates a file. </summary>
        /// <param name="jpgFile">      Full pathname of the image file. </param>
        /// <param name="outputFolder">  The output folder. </param>
        /// <param name="rotation"> The rotate flip type. </param>
        private static void StripAndOptionallyRotateFile(string jpgFile, string outputFolder, RotateFlipType rotation)
        {
            // Two inputs that strip to the same name collide; File.Copy throws if the target
            // exists, which stops the whole run.
            var newFilePath = Path.Combine(outputFolder, StripNameDownToIndexFR(jpgFile));
            // Without rotation the bytes are copied unchanged, which avoids re-encoding the JPEG
            // and the loss that comes with it.
            if (rotation != RotateFlipType.RotateNoneFlipNone)
            {
                // Rotating an image in c# gives a Generic GDI+ fault every now and again for no apparent reason
                // Hence we use a using block here to try to reduce the likelihood of faults
                using (var jpeg = Image.FromFile(jpgFile))
                {
                    // The image is saved to the new path, never back over the source file, so the
                    // source stays locked and unchanged while it is open.
                    jpeg.RotateFlip(rotation);
                    jpeg.Save(newFilePath, ImageFormat.Jpeg);
                }
            }
            else
            {
                File.Copy(jpgFile, newFilePath);
            }
        }

        /// <summary> Query if the file is a forward image. </summary>
        /// <param name="filePath"> Full pathname of the file. </param>
        /// <returns> true if forward raw image, false if not. </returns>
        public static bool HasForwardImageIdentifier(string filePath)
        {
            try
            {
                // This overload gives the pair fingerprint as the first out value, not the file
                // index.
                GetImageIdValues(filePath, out _, out var id);
                return id == ForwardFileId;
            }
            catch
            {
                // Eats any exceptions so that just returns false.
                return false; 
            }
        }

        /// <summary> Query if the file is a rearward image. </summary>
        /// <param name="filePath"> Full pathname of the file. </param>
        /// <returns> true if rearward raw image, false if not. </returns>
        public static bool HasRearwardImageIdentifier(string filePath)
        {
            try
            {
                GetImageIdValues(filePath, out _, out var id);
                return id == RearwardFileId;
            }
            catch
            {
                // Eats any exceptions so that just returns false.
                return false;
            }
        }

        /// <summary> Strip name down to the file index plus the F or R lens id </summary>
        /// <param name="filePath"> Full pathname of the file. </param>
        /// <returns> The stripped name. </returns>
        public static string StripNameDownToIndexFR(string filePath)
        {
            // The order V3, V2, V1 matters: a V2 name can also match a looser pattern, so the
            // stricter formats are tried first.
            if (HasV3FormatName(filePath))
            {
                // V3: 2147675_F_0123.jpg -> 2147675F.jpg
                GetImageIdValues(filePath, out var fileIndex, out var lensId);

                // The ms time part is dropped, so two files with the same index and lens would get
                // the same output name.
                return fileIndex + lensId + Path.GetExtension(filePath);
            }
            if (HasV2FormatName(filePath))
            {
                // V2: 0fbae0e98a9d_img_0_000102F.jpg -> 000102F.jpg
                return StripFileNameUpToLastLetter(filePath, '_');
            }

            if (HasV1FormatName(filePath))
            {
                // For V1 names everything up to the last 'e' is removed, for example
                // "PreparedImages_250101 10_20_30_400F" loses its prefix. A timestamp has no 'e',
                // so the 'e' found is the prefix's last one.
                return StripFileNameUpToLastLetter(filePath, 'e');
            }

            // An unrecognised name is returned with its folder path, so Path.Combine with an
            // output folder gives back this absolute path.
            return filePath;
        }

        /// <summary> Strips the file name up to last letter. </summary>
        /// <exception cref="ArgumentException"> Thrown when one or more arguments have unsupported or
        ///                                      illegal values. </exception>
        /// <param name="filePath">          Full pathname of the file. </param>
        /// <param name="lastLetterToExclude"> The last letter to exclude. </param>
        /// <returns> The stripped file name. </returns>
        private static string StripFileNameUpToLastLetter(string filePath, char lastLetterToExclude)
        {
            // LastIndexOf returns -1 when the character is absent, so the +1 then removes nothing
            // and the whole path is returned.
            return filePath.Remove(0, filePath.LastIndexOf(lastLetterToExclude) + 1);  // +1 so strips the required character as well
        }


        /// <summary> Get the file pair fingerprint and lens Id. </summary>
        /// <param name="filePath">                Full pathname of the file. </param>
        /// <param name="filePairFingerprint"> [out] The file pair fingerprint - a hex number that is the
        ///                                          same for both the forward and rearward image captured at
        ///                                          a given time.. </param>
        /// <param name="lensId">                  [out] The lens Id, F or R. </param>
        public static void GetImageIdValues(string filePath, out string filePairFingerprint, out char lensId)
        {
            GetImageNameInformation(filePath, out _, out filePairFingerprint, out lensId, out _);
        }

        /// <summary> Get the image time and lens Id. </summary>
        /// <param name="filePath">                Full pathname of the file. </param>
        /// <param name="imageTime">               [out] Time of the image. </param>
        /// <param name="filePairFingerprint"> [out] The file pair fingerprint - a hex number that is the
        ///                                          same for both the forward and rearward image captured at
        ///                                          a given time.. </param>
        /// <param name="lensId">                  [out] The lens Id, F or R. </param>
        public static void GetImageIdValues(string filePath, out double imageTime, out string filePairFingerprint, out char lensId)
        {
            GetImageNameInformation(filePath, out imageTime, out filePairFingerprint, out lensId, out _);
        }

        /// <summary> Gets image name information from a file path. </summary>
        /// <param name="filePath">                                Full pathname of the file. </param>
        /// <param name="imageTime">               [out] The image time, in s </param>
        /// <param name="filePairFingerprint"> [out] The file pair fingerprint - a hex number that is the
        ///                                                     same for both the forward and rearward image
        ///                                                     captured at the same time. </param>
        /// <param name="lensId">              [out] The lens identifier, F or R. </param>
        /// <param name="errorMessage">        [out] Message describing the error. </param>
        /// <returns> true if it succeeds, false if it fails. </returns>
        public static bool GetImageNameInformation(
            string filePath,
            out double imageTime,
            out string filePairFingerprint,
            out char lensId,
            out string errorMessage)
        {
            // Try V3, V2, V1 in tat order.

            if (GetV3ImageNameInformation(filePath, out imageTime, out filePairFingerprint, out lensId, out errorMessage))
            {
                // Each attempt overwrites all out values, so after a success they come only from
                // the format that matched.
                return true;
            }

            if (GetV2ImageNameInformation(filePath, out imageTime, out filePairFingerprint, out lensId, out errorMessage))
            {
                return true;
            }

            if (GetV1ImageNameInformation(filePath, out imageTime, out filePairFingerprint, out lensId, out errorMessage))
            {
                return true;
            }

            // Reached only when all three attempts fail; the out values are whatever the V1
            // attempt left.
            errorMessage = "Image file name format not recognised.";
            return false;
        }

        /// <summary> Gets V1 image name information from a file path. </summary>
        /// <remarks> Has form &lt;path&gt;&lt;yyMMdd HH_mm_ss_fff&gt;&lt;lens id&gt;&lt;file ext&gt; </remarks>
        /// <param name="filePath">                Full pathname of the file. </param>
        /// <param name="imageTime">               [out] Time of the image. </param>
        /// <param name="filePairFingerprint"> [out] The image file pair fingerprint (here the date and
        ///                                          timestamp string) </param>
        /// <param name="lensId">                  [out] The lens Id, F or R. </param>
        /// <param name="errorMessage">            [out] Message describing the error. </param>
        /// <returns> true if it succeeds, false if it fails. </returns>
        public static bool GetV1ImageNameInformation(
            string filePath,
            out double imageTime,
            out string filePairFingerprint,
            out char lensId,
            out string errorMessage)
        {
            imageTime = 0;

            // Not calling GetFileName... because here the extesion might not be .jpg
            var jpgFileNoExt = Path.GetFileNameWithoutExtension(filePath);

            // Last() throws on an empty name; with no try here that exception reaches the caller.
            lensId = jpgFileNoExt.Last();

            // Remove throws for an empty name as well, and this runs before the length check
            // below.
            filePairFingerprint = jpgFileNoExt.Remove(jpgFileNoExt.Length - 1); // Strip the lens id to leave just the time string

            // Sanity check
            if (jpgFileNoExt.Length < s_V1DateTimeLength)
            {
                errorMessage = "Image file name too short to determine time.";
                return false;
            }

            // Get the image time in S
            if (!GetV1ImageTime(filePairFingerprint, out imageTime, out errorMessage))
            {
                return false;
            }

            errorMessage = "";
            return true;
        }

        /// <summary> Gets V1 image time from an encoded string. </summary>
        /// <param name="filePairFingerprint"> Image file pair fingerprint (here the date and timestamp
        ///                                          string). </param>
        /// <param name="imageTime">        [out] Time of the image. </param>
        /// <param name="errorMessage">     [out] Message describing the error. </param>
        /// <returns> true if it succeeds, false if it fails. </returns>
        private static bool GetV1ImageTime(string filePairFingerprint, out double imageTime, out string errorMessage)
        {
            try
            {
                // Only the first 19 characters are parsed, so trailing text before the lens id is
                // ignored. The date is parsed for validation, but only the time of day is kept.
                var time0 = DateTime.ParseExact(filePairFingerprint.Substring(0, s_V1DateTimeLength), s_V1DateTimeStringFormat, new CultureInfo("en-GB"), DateTimeStyles.None);
                
                // Example: "250101 10_20_30_400" gives 36000 + 1200 + 30 + 0.4 = 37230.4 s. Times
                // roll over to 0 at midnight.
                imageTime = time0.Hour * 3600.0 + time0.Minute * 60.0 + time0.Second + time0.Millisecond * 0.001; // In seconds and with ms resolution but might be garbage after 3rd decimal place
                errorMessage = "";
                return true;
            }
            catch
            {
                imageTime = 0;
                errorMessage = "Date and time information in image file name is not the correct format.";
                return false;
            }
        }

        /// <summary> Gets V2 image name information from a file path. </summary>
        /// <param name="filePath">                Full pathname of the file. </param>
        /// <param name="imageTime">               [out] Time of the image. </param>
        /// <param name="filePairFingerprint"> [out] The image file pair fingerprint - the cbbh component of
        ///                                          the image name. </param>
        /// <param name="lensId">                  [out] The lens Id, F or R. </param>
        /// <param name="errorMessage">            [out] Message describing the error. </param>
        /// <returns> true if it succeeds, false if it fails. </returns>
        public static bool GetV2ImageNameInformation(
            string filePath,
            out double imageTime,
            out string filePairFingerprint,
            out char lensId,
            out string errorMessage)
        {
            // Has form <cbbh>_img_<index1>_<index2>R.jpg
            var rx = new Regex(@"([0-9A-Fa-f]+)_img_([0-9]+)_([0-9]+)([FR])");
            // If the pattern does not match, Groups[4].Value is empty and indexing it throws,
            // which lands in the catch below; that is how a non-V2 name is rejected.
            try
            {
                var jpgFileNoExt = Path.GetFileNameWithoutExtension(filePath);

                var match = rx.Match(jpgFileNoExt);

                // The pattern is unanchored, so it can match inside a longer name; the first match
                // found is used.
                filePairFingerprint = match.Groups[1].Value;

                lensId = match.Groups[4].Value[0];

                // The hex string is both the pairing key and the time: for example "3E8" is 1000
                // ms, which gives 1.0 s.
                if (!GetV2ImageTime(filePairFingerprint, out imageTime, out errorMessage))
                {
                    return false;
                }

                return true;
            }
            catch
            {
                imageTime = 0;
                filePairFingerprint = "";
                lensId = ' ';
                errorMessage = "Image file name format not recognised.";

                return false;
            }
        }

        /// <summary> Gets V2 image time from an encoded string. </summary>
        /// <param name="encodedTime">  The encoded time. </param>
        /// <param name="imageTime">    [out] Time of the image. </param>
        /// <param name="errorMessage"> [out] Message describing the error. </param>
        /// <returns> true if it succeeds, false if it fails. </returns>
        private static bool GetV2ImageTime(string encodedTime, out double imageTime, out string errorMessage)
        {
            try
            {
                // Hex strings over 8 digits overflow UInt32 and land in the catch, so the name is
                // treated as not V2.
                var imageTimeInMs = Convert.ToUInt32(encodedTime, 16);

                imageTime = imageTimeInMs * 0.001;
                errorMessage = "";
                return true;
            }
            catch
            {
                errorMessage = "Cannot extract image time stamp.";
                imageTime = 0;
                return false;
            }
        }

        /// <summary> Get image name information from a V3 file path. </summary>
        /// <param name="filePath">                Full pathname of the file. </param>
        /// <param name="imageTime">               [out] Time of the image. </param>
        /// <param name="filePairFingerprint"> [out] The file pair fingerprint. </param>
        /// <param name="lensId">                  [out] The lens Id, F or R. </param>
        /// <param name="errorMessage">            [out] Message describing the error. </param>
        /// <returns> true if it succeeds, false if it fails. </returns>
        public static bool GetV3ImageNameInformation(
            string filePath,
            out double imageTime,
            out string filePairFingerprint,
            out char lensId,
            out string errorMessage)
        {
            // Has form <fileIndex>_<F/R>_<1msecSinceScanStart>.jpg

            var rx = new Regex(@"([0-9]+)_([FR])_([0-9]+)");

            try
            {
                var jpgFileNoExt = Path.GetFileNameWithoutExtension(filePath);

                // An unanchored match: a V2 name contains no "_F_" or "_R_" run, so it fails here
                // and falls through to V2.
                var match = rx.Match(jpgFileNoExt);

                filePairFingerprint = match.Groups[1].Value;

                // Empty when nothing matches; indexing it throws and the catch reports the format
                // as unknown.
                lensId = match.Groups[2].Value[0];

                if (!GetV3ImageTime(match.Groups[3].Value, out imageTime, out errorMessage))
                {
                    return false;
                }

                return true;
            }
            catch
            {
                imageTime = 0;
                filePairFingerprint = "";
                lensId = ' ';
                errorMessage = "Image file name format not recognised.";

                return false;
            }
        }

        /// <summary> Gets the image time from the V3 encoded string. </summary>
        /// <param name="encodedTime">  The encoded time. </param>
        /// <param name="imageTime">    [out] Time of the image. </param>
        /// <param name="errorMessage"> [out] Message describing the error. </param>
        /// <returns> true if it succeeds, false if it fails. </returns>
        private static bool GetV3ImageTime(string encodedTime, out double imageTime, out string errorMessage)
        {
            try
            {
                // Parsed as decimal: "0123" is 123 ms, giving 0.123 s. Values above 4294967295
                // overflow and make the name fail as V3.
                var imageTimeInMs = Convert.ToUInt32(encodedTime);
                imageTime = imageTimeInMs * 0.001;
                errorMessage = "";
                return true;
            }
            catch
            {
                errorMessage = "Cannot extract image time stamp.";
                imageTime = 0;
                return false;
            }
        }


        /// <summary>
        /// Builds the start of the matching image name from the other lens, for example
        /// "2147675_F_0123.jpg" gives "2147675_R_". The time part is left off because the two
        /// lenses can have different ms values.
        /// </summary>
        public static bool OtherLensImagePrefixV3(string thisLensFilePath, out string otherLensFilePrefix, out string errorMessage)
        {
            if (!GetV3ImageNameInformation(thisLensFilePath, out _, out var id, out var lensId, out errorMessage))
            {
                otherLensFilePrefix = "";
                return false;
            }

            otherLensFilePrefix = $"{id}_{(lensId == ForwardFileId ? RearwardFileId : ForwardFileId)}_";
            return true;
        }

        /// <summary> Checks it is a valid raw image file - .jpg with a name of the correct format. </summary>
        /// <param name="filePath">     Full pathname of the file. </param>
        /// <param name="errorMessage"> [out] Message describing the error. </param>
        /// <returns> true if valid raw file, false if not. </returns>
        public static bool IsValidRawFile(string filePath, out string errorMessage)
        {
            return IsValidRawFile(filePath, out _, out _, out _, out errorMessage);
        }

        /// <summary> Check if valid raw file. </summary>
        /// <param name="filePath">                Full pathname of the file. </param>
        /// <param name="imageTime">               [out] The image time. </param>
        /// <param name="filePairFingerprint"> [out] The image file pair fingerprint. </param>
        /// <param name="lensId">                  [out] The lens Id, F or R. </param>
        /// <param name="errorMessage">            [out] Message describing the error. </param>
        /// <returns> true if valid raw file, false if not. </returns>
        public static bool IsValidRawFile(
            string filePath,
            out double imageTime,
            out string filePairFingerprint,
            out char lensId,
            out string errorMessage)
        {
            // Defaults are set before the checks, so the out values are defined even on an early
            // return.
            imageTime = 0;
            lensId = ' ';
            filePairFingerprint = "";

            if (!FileUtilities.ValidateFileForReading(filePath, "raw image", out errorMessage))
            {
                return false;
            }

            // Checked after the file is confirmed readable, so the header read only runs on files
            // that exist.
            if (!JpegFileUtilites.HasJpegHeader(filePath))
            {
                errorMessage = "Not a valid jpeg file.";
                return false;
            }

            if (!IsValidRawFileName(filePath, out imageTime, out filePairFingerprint, out lensId, out errorMessage))
            {
                return false;
            }

            return true;
        }

        /// <summary> Query if file name is a valid raw file name - some jpeg name with F or R in it. </summary>
        /// <param name="filePath">     Full pathname of the file. </param>
        /// <param name="errorMessage"> [out] Message describing the error. </param>
        /// <returns> true if valid raw file name, false if not. </returns>
        public static bool IsValidRawFileName(string filePath, out string errorMessage)
        {
            return IsValidRawFileName(filePath, out _, out _, out _, out errorMessage);
        }

        /// <summary> Query if file name is a valid raw file name - some jpeg name with F or R in it. </summary>
        /// <param name="filePath">                Full pathname of the file. </param>
        /// <param name="imageTime">               [out] The image time, in s. </param>
        /// <param name="filePairFingerprint"> [out] The file pair fingerprint - a hex number that is the
        ///                                          same for both the forward and rearward image captured at
        ///                                          a given time.. </param>
        /// <param name="lensId">                  [out] Identifier for the lens. </param>
        /// <param name="errorMessage">            [out] Message describing the error. </param>
        /// <returns> true if valid raw file name, false if not. </returns>
        public static bool IsValidRawFileName(string filePath, out double imageTime, out string filePairFingerprint, out char lensId, out string errorMessage)
        {
            if (!GetImageNameInformation(filePath, out imageTime, out filePairFingerprint, out lensId, out errorMessage))
            {
                return false;
            }

            // The regex formats can only yield F or R, but V1 takes whatever the last character
            // is, so this check is the one that rejects other lens letters.
            if (!InputFileLensIDs.Contains(lensId))
            {
                errorMessage = "Raw image lens identifier is not valid.";
                return false;
            } 

            errorMessage = "";
            return true;
        }
    }
}
