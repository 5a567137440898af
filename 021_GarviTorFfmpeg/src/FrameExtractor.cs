/*
 * Extracts JPEG frames from an MP4 at a set rate with ffmpeg into a folder that is rebuilt on each
 * run. It also captures a trimmed log of ffmpeg's showinfo lines for both input and output frames.
 * That log is what ImageExtractionLog.GetOutputImageTimes reads to match each image back to its
 * source time. m_ExtractionLogFile is set inside ExtractFrames before ffmpeg starts, and the
 * stderr callback appends to it, so the callback relies on that order.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using GarviTor.General.ProcessHandling;

namespace GarviTor.Ffmpeg
{
    public class FrameExtractor
    {
        /// <summary>
        /// Nine-digit zero-padded numbering, e.g. image-000000042.jpeg.
        /// </summary>
        private const string s_ImageFilePattern = "image-%09d.jpeg";
        private readonly string m_Mp4File;
        private readonly double m_FramesPerSecond;
        private readonly string m_ImageFolder;
        private string m_ExtractionLogFile;

        /// <summary>
        /// Matches a file name with its extension removed, e.g. "image-000000042"; each access
        /// builds a new Regex.
        /// </summary>
        public static Regex ImageFileNamePattern
        {
            get { return new Regex(@"^(image-)(\d{9})$"); }
        }

        public FrameExtractor(string mp4File, double framesPerSecond, string imageFolder)
        {
            m_Mp4File = mp4File;
            m_FramesPerSecond = framesPerSecond;
            m_ImageFolder = imageFolder;
        }

        public bool ExtractFrames(out string extractionLogFile, out string errorMessage)
        {
            extractionLogFile = "";
            errorMessage = "";

            string exe;
            if (!FfmpegInfo.CheckForResources(out exe))
            {
                errorMessage = "Could not locate required FFMPEG files.";
                return false;
            }

            try
            {
                // Recursive delete, so images and the log from an earlier run never mix with new
                // ones.
                if (Directory.Exists(m_ImageFolder))
                    Directory.Delete(m_ImageFolder, true);
                Directory.CreateDirectory(m_ImageFolder);
            }
            catch
            {
                errorMessage = "Could not initialise the image folder.";
                return false;
            }

            m_ExtractionLogFile = Path.Combine(m_ImageFolder, "Extraction.log");
            try
            {
                // Creates or truncates the log, so the callback's appends start from an empty file
                // and the file exists even if no line matches.
                File.WriteAllText(m_ExtractionLogFile, "");
            }
            catch
            {
                errorMessage = "Could not create the image extraction log file.";
                return false;
            }

            // Invariant formatting keeps the rate as e.g. "2.5" rather than "2,5" in other
            // cultures. The chain showinfo,fps,showinfo makes instance 0 report every decoded
            // input frame and instance 2 every frame kept by fps. ImageExtractionLog depends on
            // those two instance numbers.
            string args = FormattableString.Invariant(
                $"-i \"{m_Mp4File}\" -vsync 0 -vf \"showinfo,fps=fps={m_FramesPerSecond},showinfo\" \"{Path.Combine(m_ImageFolder, s_ImageFilePattern)}\"");
            int exitCode;
            // Only the error-data handler is supplied, because ffmpeg writes its showinfo lines to
            // stderr.
            if (!RunProcess.CreateAndRunProcess(exe, args, null, ProcessTheErrorData, out exitCode))
            {
                if (exitCode != 0)
                    errorMessage = string.Format("Error trying to run image extraction (exit code = {0}).",
                                                 exitCode);
                else
                    errorMessage = "Image extraction failed.";
                return false;
            }

            extractionLogFile = m_ExtractionLogFile;
            return true;
        }

        /// <summary>
        /// Keeps only showinfo lines that carry both pts_time and fmt, cut off before the first
        /// "fmt:". For example "… pts_time:0.1 pos:4096 fmt:yuv420p …" becomes "… pts_time:0.1
        /// pos:4096 ". This leaves the position last on the line, which the parser's end-anchored
        /// regex and position extraction need.
        /// </summary>
        private void ProcessTheErrorData(object sender, DataReceivedEventArgs e)
        {
            if ((e != null) && (e.Data != null))
            {
                string line = e.Data;
                if (line.StartsWith(ImageExtractionLog.ImageInfoLineStart) && line.Contains(ImageExtractionLog.FrameTimeID) &&
                    line.Contains(ImageExtractionLog.FmtID))
                {
                    int firstFmtPos = line.IndexOf(ImageExtractionLog.FmtID);
                    // The file is reopened in append mode for each line and closed straight away.
                    using (var writer = new StreamWriter(m_ExtractionLogFile, true))
                    {
                        writer.WriteLine(line.Substring(0, firstFmtPos));
                    }
                }
            }
        }
    }
}
