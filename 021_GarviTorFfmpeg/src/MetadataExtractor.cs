/*
 * Copies stream index 3 of an MP4 unchanged into the file given as the sensor data file, using
 * ffmpeg. It locates ffmpeg, removes any earlier output and runs a single call, reporting any
 * failure through errorMessage.
 */
using System.IO;
using GarviTor.General.ProcessHandling;

namespace GarviTor.Ffmpeg
{
    public class MetadataExtractor
    {
        private readonly string m_Mp4File;
        private readonly string m_SensorDataFile;

        public MetadataExtractor(string mp4File, string sensorDataFile)
        {
            m_Mp4File = mp4File;
            m_SensorDataFile = sensorDataFile;
        }

        public bool ExtractMetaData(out string errorMessage)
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
                // Removing the old file first means a failed run cannot leave stale data behind
                // that looks like a result.
                File.Delete(m_SensorDataFile);
            }
            catch
            {
                errorMessage = "Could not remove existing camera sensor data file.";
                return false;
            }

            // -codec copy writes the packets without re-encoding. -map 0:3 always takes the
            // input's fourth stream, whatever it holds, and -f rawvideo writes it as a bare byte
            // stream with no container.
            string args = $"-y -i \"{m_Mp4File}\" -codec copy -map 0:3 -f rawvideo \"{m_SensorDataFile}\"";

            int exitCode;
            if (!RunProcess.CreateAndRunProcess(exe, args, out exitCode))
            {
                // A non-zero exit code is included in the message; otherwise a generic failure is
                // reported.
                if (exitCode != 0)
                {
                    errorMessage = string.Format("Error trying to extract sensor data (exit code = {0}).",
                                                 exitCode);
                }
                else
                {
                    errorMessage = "Failed to extract sensor data from MP4 file.";
                }
                return false;
            }

            return true;
        }
    }
}
