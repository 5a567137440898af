using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using YamlDotNet.Serialization;

namespace GarviTor.Zeb.FileHandling
{
    /// <summary>
    /// Reads the video timing a ZEB Horizon capture writes beside its images (horizon_video.yaml):
    /// the camera-clock times of the first and last frame and the number of frames.
    /// </summary>
    public static class HorizonVideoYamlHandler
    {
        public static string HorizonVideoFileExtension => ".yaml";

        internal const string StartTimeKey = "start_time";
        internal const string EndTimeKey = "end_time";
        internal const string FrameCountKey = "frame_count";

        /// <summary>
        /// The start time of the video (seconds of the day on the camera clock) and the average
        /// time one frame lasts.
        /// </summary>
        public static bool GetVideoTimes(string videoFilePath, out double startTime, out double averageFrameDuration, out string errorMessage)
        {
            startTime = 0;
            averageFrameDuration = 0;
            Dictionary<string, string> values;
            try
            {
                values = new DeserializerBuilder().IgnoreUnmatchedProperties().Build()
                    .Deserialize<Dictionary<string, string>>(File.ReadAllText(videoFilePath));
            }
            catch (Exception e)
            {
                errorMessage = $"Cannot read video time file {videoFilePath}: {e.Message}";
                return false;
            }

            return VideoTimes(values, videoFilePath, out startTime, out averageFrameDuration, out errorMessage);
        }

        /// <summary>
        /// The times from the start, end and frame count values, or false when one is missing or
        /// not a number, or the frames do not span a positive time.
        /// </summary>
        internal static bool VideoTimes(IDictionary<string, string> values, string source, out double startTime, out double averageFrameDuration, out string errorMessage)
        {
            startTime = 0;
            averageFrameDuration = 0;
            if (values == null
                || !values.TryGetValue(StartTimeKey, out var start) || !double.TryParse(start, NumberStyles.Float, CultureInfo.InvariantCulture, out startTime)
                || !values.TryGetValue(EndTimeKey, out var end) || !double.TryParse(end, NumberStyles.Float, CultureInfo.InvariantCulture, out var endTime)
                || !values.TryGetValue(FrameCountKey, out var count) || !int.TryParse(count, NumberStyles.Integer, CultureInfo.InvariantCulture, out var frameCount))
            {
                errorMessage = $"No video start time, end time and frame count in {source}.";
                return false;
            }

            if (frameCount < 1 || endTime <= startTime)
            {
                errorMessage = $"The video times in {source} do not span any frames.";
                return false;
            }

            averageFrameDuration = (endTime - startTime) / frameCount;
            errorMessage = "";
            return true;
        }
    }
}
