/*
 * Turns the log written by FrameExtractor into the source-video time of each extracted image.
 * Lines from showinfo instance 2 give the byte position of each output frame, in output order.
 * Lines from instance 0 pair each input frame's position with its pts_time. Each output position
 * is looked up among the input frames, and the first time found becomes that image's time. The
 * public ID properties are shared with FrameExtractor, so the code that writes the log and the
 * code that parses it agree on the line format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GarviTor.Utilities.Collections;

namespace GarviTor.Ffmpeg
{
    public class ImageExtractionLog
    {
        /// <summary>
        /// Instance numbers follow the filter chain showinfo(0), fps(1), showinfo(2) that
        /// FrameExtractor builds.
        /// </summary>
        private static readonly string s_InputLineStart = ImageInfoLineStart + "0";
        private static readonly string s_OutputLineStart = ImageInfoLineStart + "2";

        /// <summary>
        /// Group 1 is the lazy text between "pts_time:" and "pos:", and group 2 runs to the end of
        /// the line. For "pts_time:0.1 pos:4096 " the groups are "0.1 " and "4096 ", and both are
        /// trimmed later.
        /// </summary>
        private static readonly Regex s_TimeAndPositionPattern =
            new Regex(FrameTimeID + "(.+?)" + FramePositionID + "[ ]?(.+?)$");

        public static string ImageInfoLineStart
        {
            get { return "[Parsed_showinfo_"; }
        }

        public static string FramePositionID
        {
            get { return "pos:"; }
        }

        public static string FrameTimeID
        {
            get { return "pts_time:"; }
        }

        public static string FmtID
        {
            get { return "fmt:"; }
        }

        public static bool GetOutputImageTimes(string imageLogFile, out double[] imageTimes, out string errorMessage)
        {
            imageTimes = null;
            errorMessage = "";
            errorMessage = string.Empty;
            if (string.IsNullOrEmpty(imageLogFile))
            {
                errorMessage = "No image extraction log file specified.";
                return false;
            }

            if (!File.Exists(imageLogFile))
            {
                errorMessage = "Specified image extraction log file does not exist.";
                return false;
            }

            try
            {
                // The queries below are deferred, so parsing and any FormatException happen while
                // they are enumerated, which stays inside this try.
                var logLines = File.ReadAllLines(imageLogFile).Where(line => !string.IsNullOrEmpty(line));
                if (logLines.IsNullOrEmpty())
                {
                    errorMessage = "Extraction log file does not contain any data.";
                    return false;
                }

                var outputFrameInfo =
                    logLines.Where(x => x.StartsWith(s_OutputLineStart)).Select(x => GetPositionFromLine(x));
                if (outputFrameInfo.IsNullOrEmpty())
                {
                    errorMessage = "Extraction log file does not contain any output frame data.";
                    return false;
                }

                var inputFrameInfo =
                    logLines.Where(x => x.StartsWith(s_InputLineStart)).Select(x => GetPositionAndTimeFromLine(x));
                if (inputFrameInfo.IsNullOrEmpty())
                {
                    errorMessage = "Extraction log file does not contain any input frame data.";
                    return false;
                }

                // One slot per output-frame line, filled in log order.
                imageTimes = new double[outputFrameInfo.Count()];
                var frameIdx = 0;
                foreach (var position in outputFrameInfo)
                {
                    // If several input lines share a position, the first is used. For example,
                    // output pos 4096 matches input "pts_time:0.1 pos:4096", giving 0.1.
                    var foundTime = inputFrameInfo.Where(x => x.Key == position);
                    if ((foundTime == null) || (foundTime.Count() < 1))
                    {
                        // One unmatched output frame fails the whole call and leaves imageTimes
                        // null.
                        errorMessage = "Cannot find image time.";
                        imageTimes = null;
                        return false;
                    }

                    imageTimes[frameIdx++] = foundTime.ElementAt(0).Value;
                }
            }
            catch (Exception x)
            {
                errorMessage = string.Format("Error trying to find image times in file. ({0})", x.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Takes everything after the first "pos:" and parses it as an unsigned integer. If "pos:"
        /// is missing, IndexOf returns -1 and three characters are removed instead; parsing then
        /// throws, and GetOutputImageTimes catches it.
        /// </summary>
        private static ulong GetPositionFromLine(string fileLine)
        {
            int indexOfFramePosition = fileLine.IndexOf(ImageExtractionLog.FramePositionID);
            var posInString = fileLine.Remove(0, indexOfFramePosition + ImageExtractionLog.FramePositionID.Length);

            return UInt64.Parse(posInString.Trim());
        }

        private static KeyValuePair<ulong, double> GetPositionAndTimeFromLine(string fileLine)
        {
            var result = s_TimeAndPositionPattern.Match(fileLine);
            string position = result.Groups[2].Value.Trim();
            string time = result.Groups[1].Value.Trim();
            // Invariant culture makes "0.1" parse as one tenth under any locale.
            return new KeyValuePair<ulong, double>(UInt64.Parse(position), Double.Parse(time, CultureInfo.InvariantCulture));
        }
    }
}
