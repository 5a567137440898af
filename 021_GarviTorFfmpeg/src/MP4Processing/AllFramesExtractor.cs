/*
 * Runs ffmpeg to save frames of one stream of a video as numbered JPEG files in a folder, either
 * all frames or a chosen list of frame indices. The public overloads fill in defaults and all go
 * through BuildCommand. They then reach the private ExtractFrames(string), which locates ffmpeg,
 * makes sure the folder exists and runs the process. Each non-empty stdout line is passed to the
 * optional progress callback. StreamToExtract picks the input stream for -map and defaults to 0.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GarviTor.General.ProcessHandling;

namespace GarviTor.Ffmpeg.MP4Processing
{
    public class AllFramesExtractor
    {
        /// <summary>
        /// Each value is passed to ffmpeg as -q:v, where a smaller number means higher JPEG
        /// quality.
        /// </summary>
        public enum JpegQuality
        {
            High = 2,
            Medium = 5,
            Low = 10,
            Lowest = 31
        }

        /// <summary>
        /// Evaluates to ".jpg"; the pattern is a const, so declaration order does not matter here.
        /// </summary>
        public static string FrameFileExtension { get; } = Path.GetExtension(s_DefaultImageFilePattern);

        public int StreamToExtract { get; set; }

        /// <summary>
        /// Six-digit numbering, e.g. p000042.jpg.
        /// </summary>
        private const string s_DefaultImageFilePattern = "p%06d.jpg";
        private readonly string m_VideoFilePath;
        private readonly string m_ImageFolder;
        private readonly Action<string> m_ProgressUpdater;
        private readonly JpegQuality m_JpegQuality;

        /// <summary>
        /// Matches names such as "image-00042" with the extension removed; each access builds a new
        /// Regex.
        /// </summary>
        public static Regex ImageFileNamePattern
        {
            get { return new Regex(@"^(image-)(\d{5})$"); }
        }

        public AllFramesExtractor(string videoFilePath, string imageFolder, Action<string> progressUpdater,
            JpegQuality jpegQuality = JpegQuality.High)
        {
            m_VideoFilePath = videoFilePath;
            m_ImageFolder = imageFolder;
            m_ProgressUpdater = progressUpdater;
            m_JpegQuality = jpegQuality;
        }

        /// <summary>
        /// Numbering starts at 0, so the first file is p000000.jpg.
        /// </summary>
        public bool ExtractFrames(out string errorMessage)
        {
            return ExtractFrames(0, out errorMessage);
        }

        public bool ExtractFrames(int startNumber, out string errorMessage)
        {
            return ExtractFrames(startNumber, s_DefaultImageFilePattern, out errorMessage);
        }

        /// <summary>
        /// A null index list in BuildCommand means every frame is written.
        /// </summary>
        public bool ExtractFrames(int startNumber, string imageFileNamePattern, out string errorMessage)
        {
            string args = BuildCommand(startNumber, null, imageFileNamePattern);
            return ExtractFrames(args, out errorMessage);
        }

        /// <summary>
        /// Null or empty indices are rejected here, because passing them on would silently extract
        /// every frame.
        /// </summary>
        public bool ExtractFrames(int startNumber, int[] frameIndices, string imageFileNamePattern, out string errorMessage)
        {
            errorMessage = "";

            if ((frameIndices == null) || (frameIndices.Length==0))
            {
                errorMessage = "There are no frames to extract";
                return false;
            }

            string args = BuildCommand(startNumber, frameIndices, imageFileNamePattern);
            return ExtractFrames(args, out errorMessage);
        }

        bool ExtractFrames(string commandArguments, out string errorMessage)
        {
            errorMessage = "";

            string exe;
            if (!FfmpegInfo.CheckForResources(out exe))
            {
                errorMessage = "Could not locate required FFMPEG files.";
                return false;
            }

            try
            {
                // Unlike FrameExtractor, an existing folder and its files are kept.
                Directory.CreateDirectory(m_ImageFolder);
            }
            catch
            {
                errorMessage = "Could not initialise the image folder.";
                return false;
            }

            int exitCode;
            // Only the output-data handler is supplied; the error-data slot is null.
            if ( !RunProcess.CreateAndRunProcess(exe, commandArguments, HandleOutputData, null, out exitCode) )
            {
                if (exitCode != 0)
                    errorMessage = string.Format("Error trying to run image extraction (exit code = {0}).", exitCode);
                else
                    errorMessage = "Image extraction failed.";
                return false;
            }
            
            return true;
        }

        string BuildCommand(int startNumber, int[] frameIndices, string imageFileNamePattern)
        {
            string selector = string.Empty;
            if (frameIndices != null && frameIndices.Length > 0)
            {
                // For indices {3, 10} this builds "eq(n\,3)+eq(n\,10)", so select keeps frames
                // with zero-based number 3 or 10. The comma is escaped because a bare comma
                // separates filters in a filtergraph. -vsync 0 stops ffmpeg from duplicating
                // frames to fill the gaps.
                selector=string.Join("+", frameIndices.Select(x => string.Format("eq(n\\,{0})", x)));
                selector = $"-vf select='{selector}' -vsync 0";
            }

            // -start_number sets the number of the first file written, whichever frames were
            // selected; with no indices the selector is empty and every frame of the mapped stream
            // is written.
            string parameters = $"-i \"{m_VideoFilePath}\" -map 0:{StreamToExtract} -q:v {(int)m_JpegQuality} -qmin 1 -qmax 1 -start_number {startNumber} {selector} \"{Path.Combine(m_ImageFolder, imageFileNamePattern)}\"";

            return parameters;
        }

        /// <summary>
        /// Does nothing if no progress callback was given; empty lines are skipped.
        /// </summary>
        private void HandleOutputData(object sender, DataReceivedEventArgs e)
        {
            if ((m_ProgressUpdater!=null) && (e != null) && (e.Data != null))
            {
                var line = e.Data;
                if (!string.IsNullOrEmpty(line))
                {
                    m_ProgressUpdater(line);
                }
            }
        }
    }
}
