/*
 * Aligns gyro samples and photos recorded on a phone with a scanner trajectory, then gives each
 * note and photo a trajectory position and heading. Synchronise runs the steps in a fixed order:
 * it loads the trajectory and turns heading deltas into rates, loads the gyro data and resamples
 * it onto a 100 Hz grid, cross-correlates the two rate series to find a time offset, and then
 * matches note and image times through that offset. The steps share state through fields:
 * m_GyroData is replaced by its resampled form, m_TimeOffset feeds both matchers, and
 * m_EventDataList collects notes and then images. Each step returns false with an error message,
 * and the first failure stops the chain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MathNet.Numerics;
using GarviTor.General.Extensions;
using GarviTor.Maths.DataProcessing;
using GarviTor.Revo.DataProcessing;
using GarviTor.Utilities.DataProcessing;

namespace GarviTor.Tools.PhoneSync.Common;

public class PhoneScannerSync
{
    private const double s_ZebSamplingRate = 100; // in Hz
    private const double s_GyroSamplingRate = 100; // in Hz
    /// <summary>
    /// Stored in AngularRateOfChange, which holds radians per second, for every resampled slot that
    /// received no sample. After the degree conversion in Synchronise it becomes about -573, below
    /// the RadianToDegree(-9), about -515.7, that is passed to the correlation.
    /// </summary>
    private const double s_BadHeadingFlag = -10; // in degrees
    /// <summary>
    /// Checked against the trajectory point count and against the gyro sample count, both before
    /// and after resampling.
    /// </summary>
    private const int s_MinimumPointsInHeadingData = 6000; // assuming scanned for at least 60 seconds
    private const int s_MinimumPointsToCorrelate = 1000; // 10 seconds
    private const int s_MaximumDifferenceBetweenStartSamplesInCorrelation = 20000; // 200 seconds

    private readonly string m_ZebTrajectoryFileIn;
    private readonly string m_GyroFileIn;
    private readonly string m_ImageFolderIn;
    private readonly string m_ImageFolderOut;
    private readonly string m_LabelPositionsFileOut;
    private readonly Action<string> m_ProgressUpdate;
    /// <summary>
    /// Holds the raw file samples after LoadGyroData, then the evenly spaced list from
    /// ResampleGyroData. The note search and the correlation read only the resampled list.
    /// </summary>
    private List<GyroData> m_GyroData;
    /// <summary>
    /// Set by the cross-correlation and passed unchanged to every GetMatchedRevoData call.
    /// </summary>
    private double m_TimeOffset;
    private RevoTrajectoryRPHPoint[] m_ZebTrajectoryPoints;
    /// <summary>
    /// Filled with note events first and image events after them, which is also the order they are
    /// written to the output file.
    /// </summary>
    private List<PhoneEventData> m_EventDataList;
    private List<ImageData> m_ImageDataList;
    /// <summary>
    /// Kept in the order the image matches are enumerated; the position in this list sets the n in
    /// each "Photo{n}" copy name.
    /// </summary>
    private List<ImageData> m_MatchedImageDataList;

    private class GyroData
    {
        public double Time { get; set; }
        public double AngularRateOfChange { get; set; }  // in radians per second
        public string Note { get; set; }
    }

    private class PhoneEventData
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double Heading { get; set; }
        public string ImageName { get; set; }
        public string Note { get; set; }
    }

    private struct ImageData
    {
        /// <summary>
        /// Time in seconds
        /// </summary>
        public double Time;

        /// <summary>
        /// Time as Unix timestamp in milliseconds
        /// </summary>
        public long UnixTimestampMs;

        public string Filepath;

        public string Name;
    }

    public PhoneScannerSync(string zebTrajectoryFileIn, string gyroFileIn, string imageFolderIn,
        string imageFolderOut, string labelPositionsFileOut, Action<string> onProgressUpdate)
    {
        m_ZebTrajectoryFileIn = zebTrajectoryFileIn;
        m_GyroFileIn = gyroFileIn;
        m_ImageFolderIn = imageFolderIn;
        m_ImageFolderOut = imageFolderOut;
        m_LabelPositionsFileOut = labelPositionsFileOut;
        m_ProgressUpdate = onProgressUpdate;
    }

    public bool Synchronise(out string errorMessage)
    {
        errorMessage = "";

        // Load ZEB trajectory, and check how much data we have to work with
        m_ProgressUpdate?.Invoke("Processing trajectory data...");

        if (!RevoTrajectoryRPHPoint.CreateFromFile(m_ZebTrajectoryFileIn, out m_ZebTrajectoryPoints, out errorMessage))
        {
            return false;
        }

        if (m_ZebTrajectoryPoints == null || m_ZebTrajectoryPoints.Length < s_MinimumPointsInHeadingData)
        {
            errorMessage = $"Insufficient points in the scan trajectory (minimum of {s_MinimumPointsInHeadingData} required).";
            return false;
        }

        // Calculate heading delta from the zeb trajectory
        if (!RevoTrajectoryRPHPoint.CreateDeltaHeading(m_ZebTrajectoryPoints.Select(x => x.Heading).ToArray(), out var deltaHeadingDegreesArray, ref errorMessage))
        {
            return false;
        }

        // Scaling by the 100 Hz rate turns degrees per sample into degrees per second, so a delta
        // of 0.05 becomes 5, the same unit as the converted gyro series.
        var trajData = deltaHeadingDegreesArray.Select(x => x * s_ZebSamplingRate).ToArray();

        // Load the gyro data, check that we have enough data, and make sure we know the sample intervals
        m_ProgressUpdate?.Invoke("Loading gyro data...");

        if (!LoadGyroData(out errorMessage))
        {
            errorMessage = "Unable to load gyro data";
            return false;
        }

        if (m_GyroData == null || m_GyroData.Count < s_MinimumPointsInHeadingData)
        {
            errorMessage = $"Insufficient points in the gyro data (minimum of {s_MinimumPointsInHeadingData} required).";
            return false;
        }

        // Resample gyro data at constant intervals, and fill in gaps with flag values
        var gyroResampleStartTime = DateTime.Now;

        if (!ResampleGyroData(out errorMessage))
        {
            return false;
        }

        if (m_GyroData == null || m_GyroData.Count < s_MinimumPointsInHeadingData)
        {
            errorMessage = $"Insufficient points in the gyro data (minimum of {s_MinimumPointsInHeadingData} required).";
            return false;
        }

        m_ProgressUpdate?.Invoke(gyroResampleStartTime.FormatProcessingTime("Gyro data resampling time"));

        // Converts radians per second to degrees per second so that both correlated series share a
        // unit.
        var gyroData = m_GyroData.Select(x => MathNet.Numerics.Trig.RadianToDegree(x.AngularRateOfChange)).ToArray();
        
        // Cross correlate to find global time offset (time in zeb time base - time in cam time base)
        m_ProgressUpdate?.Invoke("Finding time offset...");
        var correlationStartTime = DateTime.Now;

        // The number of points to correlate is the shorter series minus 200 seconds of samples, at
        // least 10 seconds: start differences up to 200 s are searched, or on a short recording all
        // but its last 10 s, e.g. 30000 and 35000 samples correlate 10000 points, 25000 and 40000 give 5000.
        var maximumDifferenceBetweenStartSamples = Math.Min(gyroData.Length, trajData.Length) - s_MaximumDifferenceBetweenStartSamplesInCorrelation;
        if (maximumDifferenceBetweenStartSamples < s_MinimumPointsToCorrelate)
        {
            maximumDifferenceBetweenStartSamples = s_MinimumPointsToCorrelate;
        }

        // The gyro times passed here are resampled grid times, so the offset is found on the 0.01
        // s grid.
        if (!CrossCorrelation.FindTimeOffsetForFlagged(gyroData, trajData,
            m_GyroData.Select(x => x.Time).ToArray(),
            m_ZebTrajectoryPoints.Select(x => x.TimeStamp).Skip(1).ToArray(), //gyro and seeking skip the first value
            out m_TimeOffset, out errorMessage,
            maximumDifferenceBetweenStartSamples, MathNet.Numerics.Trig.RadianToDegree(-9d)))
        {
            return false;
        }

        m_ProgressUpdate?.Invoke(correlationStartTime.FormatProcessingTime("Time offset calculation time"));

        // Find positions of the image and note events
        m_EventDataList = new List<PhoneEventData>();

        m_ProgressUpdate?.Invoke("Finding image and note locations...");

        // Notes are read from the resampled gyro list, so their times are grid times rather than
        // the raw file times.
        if (!FindNoteEventPositions(out errorMessage))
        {
            return false;
        }

        if (!FindImageEventPositions(out errorMessage))
        {
            return false;
        }

        // Rename images based on timestamps
        m_ProgressUpdate?.Invoke("Renaming image files...");

        // Must run before writing, because it replaces each image event's ImageName with the new
        // copy name.
        if (!MakeCopyOfMatchedImages(out errorMessage))
        {
            return false;
        }

        // Write results to file
        m_ProgressUpdate?.Invoke("Writing locations to file...");

        if (!WriteEventPositionsToFile(out errorMessage))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only images that get an entry from GetMatchedRevoData produce events. Each key is an index
    /// into the time-sorted m_ImageDataList.
    /// </summary>
    private bool FindImageEventPositions(out string errorMessage)
    {
        if (!LoadSortedCameraImages(out errorMessage))
        {
            return false;
        }

        var times = m_ImageDataList.Select(x => x.Time).ToArray();
        if (!TrajectoryMaths.GetMatchedRevoData(times, m_TimeOffset, m_ZebTrajectoryPoints, out var trajDataClosestEvents,
            out errorMessage))
        {
            return false;
        }

        m_MatchedImageDataList = new List<ImageData>();
        foreach (var kv in trajDataClosestEvents)
        {
            var imageIndex = kv.Key;
            var matchedTrajPoint = kv.Value;

            var imgData = m_ImageDataList[imageIndex];
            m_MatchedImageDataList.Add(imgData);

            var eventData = new PhoneEventData
            {
                X = matchedTrajPoint.X, Y = matchedTrajPoint.Y, Z = matchedTrajPoint.Z,
                Heading = matchedTrajPoint.Heading,
                Note = "",
                ImageName = imgData.Name,
            };
            m_EventDataList.Add(eventData);
        }

        return true;
    }

    /// <summary>
    /// Keys returned by the matcher index into the filtered eventData array, not into m_GyroData.
    /// </summary>
    private bool FindNoteEventPositions(out string errorMessage)
    {
        errorMessage = "";

        var eventData = m_GyroData.Where(x => !string.IsNullOrEmpty(x.Note)).ToArray();
        // Notes are placed whenever at least one exists.
        if (eventData != null && eventData.Length > 0)
        {
            var times = eventData.Select(x => x.Time).ToArray();
            if (!TrajectoryMaths.GetMatchedRevoData(times, m_TimeOffset, m_ZebTrajectoryPoints, out var trajDataClosestEvents,
                out errorMessage))
            {
                return false;
            }

            foreach (var kv in trajDataClosestEvents)
            {
                var eventIndex = kv.Key;
                var matchedTrajPoint = kv.Value;
                var matchedEvent = eventData[eventIndex];

                var eventPositionData = new PhoneEventData
                {
                    X = matchedTrajPoint.X, Y = matchedTrajPoint.Y, Z = matchedTrajPoint.Z,
                    Heading = matchedTrajPoint.Heading,
                    Note = matchedEvent.Note,
                    ImageName = "",
                };
                m_EventDataList.Add(eventPositionData);
            }
        }

        return true;
    }

    private bool LoadGyroData(out string errorMessage)
    {
        m_GyroData = new List<GyroData>();

        errorMessage = "";

        // the best case situation was file being -
        // Milliseconds from first event,x[angular_rate_of_change],y, x[Event Label], y
        try
        {
            var lines = File.ReadAllLines(m_GyroFileIn);
            // The file's last line is never read, even when it holds a complete sample.
            var validLines = lines.Take(lines.Length - 1).ToList();

            foreach (var line in validLines)
            {
                if (string.IsNullOrWhiteSpace(line))
                {
                    continue;
                }

                var splitLine = line.Split(',');
                if (splitLine.Length < 2 || string.IsNullOrEmpty(splitLine[0]) || string.IsNullOrEmpty(splitLine[1]))
                {
                    continue;
                }

                // A first column of 1500 gives 1.5 s.
                var sampleTime = Convert.ToDouble(splitLine[0]) * 0.001; // convert to seconds

                var data = Convert.ToDouble(splitLine[1]);

                string note = null;
                // Only the third column is taken as a note, and any later columns are ignored.
                if (splitLine.Length > 2 && !string.IsNullOrWhiteSpace(splitLine[2]))
                {
                    note = splitLine[2];
                }

                var gyroData = new GyroData
                {
                    Time = sampleTime,
                    AngularRateOfChange = data,
                    Note = note
                };
                m_GyroData.Add(gyroData);
            }
        }
        catch (Exception e)
        {
            errorMessage = $"Error reading gyro file: {e.Message}";
            return false;
        }

        // A file whose lines were all blank or skipped ends up here as a failure.
        if (m_GyroData.Count <= 0)
        {
            errorMessage = $"Error reading gyro data: file was empty";
            return false;
        }

        return true;
    }

    /// <summary>
    /// Builds an evenly spaced grid from the first to the last raw sample time and writes each raw
    /// sample into its closest slot. A failed search for any sample aborts the whole resampling.
    /// </summary>
    private bool ResampleGyroData(out string errorMessage)
    {
        errorMessage = "";
        var emptyDataValue = s_BadHeadingFlag;

        // Setup empty array of everything
        var modified = m_GyroData.Select(x => x.Time);
        var firstTime = modified.First();
        // The count is truncated. With a first time of 2.0 and a last time of 62.005, the result
        // is (int)6000.5 = 6000 slots, timed from 2.00 to 61.99.
        var totalCounts = (int)((modified.Last() - firstTime) * s_GyroSamplingRate);
        var gyroSampleInterval = 1.0 / s_GyroSamplingRate;

        // Every slot starts with the bad-heading flag, so any slot that no sample reaches stays
        // flagged.
        var allGyroData = Enumerable.Range(0, totalCounts).Select(x => new GyroData
        {
            Time = firstTime + (x * gyroSampleInterval),
            AngularRateOfChange = emptyDataValue,
            Note = null
        }).ToList();

        // Match times
        var startSampleIndex = 0;
        double[] times = allGyroData.Select(x => x.Time).ToArray();
        var totalcount = m_GyroData.Count;
        for (var i = 0; i < totalcount; i++)
        {
            var gyroData = m_GyroData[i];
            var foundIndex = startSampleIndex;
            var anyFound = CollectionSearches.FindClosestPointInSortedArray(times, gyroData.Time, ref foundIndex, ref startSampleIndex);
            if (!anyFound)
            {
                errorMessage = "Error with gyro time data.";
                return false;
            }

            // When several samples are closest to the same slot, the last one processed wins. A
            // note is copied only when it is non-empty, so an empty note cannot clear a note that
            // is already there.
            allGyroData[foundIndex].AngularRateOfChange = gyroData.AngularRateOfChange;
            if (!string.IsNullOrEmpty(gyroData.Note))
            {
                allGyroData[foundIndex].Note = gyroData.Note;
            }
        }

        m_GyroData = allGyroData.ToList();

        return true;
    }

    /// <summary>
    /// Searches the input folder and all its subfolders. Only files whose name without extension
    /// parses as a long millisecond timestamp are kept, and all others are skipped silently.
    /// </summary>
    private bool LoadSortedCameraImages(out string errorMessage)
    {
        errorMessage = null;

        m_ImageDataList = new List<ImageData>();

        var supportedExtensions = "*.jpg,*.png,*.jpeg";
        try
        {
            // Lower-casing the extension lets names such as .JPG and .PNG match.
            var directoryFiles = Directory.GetFiles(m_ImageFolderIn, "*.*", SearchOption.AllDirectories).Where(s => supportedExtensions.Contains(Path.GetExtension(s).ToLower())).ToArray();
            foreach (var file in directoryFiles)
            {
                var filename = Path.GetFileNameWithoutExtension(file);

                var time = 0.0;
                if (long.TryParse(filename, out var unixTimestampMs))
                {
                    // A name of 1234567 becomes 1234.567 s.
                    time = unixTimestampMs * 0.001; // in seconds
                    var imgData = new ImageData
                    {
                        Time = time,
                        UnixTimestampMs = unixTimestampMs,
                        Filepath = file,
                        Name = Path.GetFileName(file)
                    };
                    m_ImageDataList.Add(imgData);
                }
            }
        }
        catch (Exception e)
        {
            errorMessage = $"error reading input images: {e.Message}";
            return false;
        }

        // Sorting puts the image indices in capture order, and these are the indices the matcher
        // returns.
        m_ImageDataList.Sort((s1, s2) => s1.Time.CompareTo(s2.Time));

        return true;
    }

    private bool WriteEventPositionsToFile(out string errorMessage)
    {
        errorMessage = null;

        // With no events, no output file is created and the call still reports success.
        if (m_EventDataList.Count <= 0)
        {
            return true;
        }

        errorMessage = null;

        try
        {// text file is (to match output for earlier beta version of this tool):
            // x,y,z,heading,imageName,note
            using (var writer = new StreamWriter(m_LabelPositionsFileOut))
            {
                foreach (var positionData in m_EventDataList)
                {
                    // Positions are written with up to six decimals and heading with one, so X =
                    // 1.23456789 becomes 1.234568 and a heading of 45.26 becomes 45.3. Note events
                    // carry an empty image name and image events carry an empty note.
                    var outputLine = $"{positionData.X:0.######},{positionData.Y:0.######},{positionData.Z:0.######},{positionData.Heading:0.#},{positionData.ImageName},{positionData.Note.Trim()}";
                    writer.WriteLine(outputLine);
                }
            }
        }
        catch (Exception e)
        {
            errorMessage = $"error writing output: {e.Message}";
            return false;
        }

        return true;
    }

    /// <summary>
    /// Copies each matched image into the output folder under a sequential, time-based name. The
    /// first copy that fails stops the loop and leaves the earlier copies in place.
    /// </summary>
    private bool MakeCopyOfMatchedImages(out string errorMessage)
    {
        string GetOutputFilename(int index, long unixTimestampMs, string fileExtension)
        {
            // Original filenames are the timestamp in unix milliseconds
            const string outputGarvitorDateFormat = "Photo{0}_{1:yyyy}-{1:MM}-{1:dd}_{1:HH}-{1:mm}-{1:ss}{2}";
            // The date parts come from the UTC value of the millisecond timestamp. Index 0 gives
            // the prefix "Photo1_", and the original extension is appended with its dot and its
            // case.
            var localDateTime = DateTimeOffset.FromUnixTimeMilliseconds(unixTimestampMs);
            var localeDateTimeUtc = localDateTime.UtcDateTime; // loses the timestamp info and just uses the raw time
            return string.Format(outputGarvitorDateFormat, index + 1, localeDateTimeUtc, fileExtension);
        }

        errorMessage = null;

        if (m_MatchedImageDataList == null || m_MatchedImageDataList.Count < 1)
        {
            return true;
        }

        try
        {
            Directory.CreateDirectory(m_ImageFolderOut);
        }
        catch (Exception e)
        {
            errorMessage = $"unable to create output folder: {e.Message}";
            return false;
        }

        for (var i = 0; i < m_MatchedImageDataList.Count; i++)
        {
            var currentImageData = m_MatchedImageDataList[i];
            var fileExtension = Path.GetExtension(currentImageData.Filepath);
            var newFilename = GetOutputFilename(i, currentImageData.UnixTimestampMs, fileExtension);
            var outputPath = Path.Combine(m_ImageFolderOut, newFilename);

            try
            {
                // Overwrite is enabled, so an existing file with the same name in the output
                // folder is replaced.
                File.Copy(m_MatchedImageDataList[i].Filepath, outputPath, true);
                // update the event data so we know about the renamed images
                var eventData = m_EventDataList.FirstOrDefault(x => x.ImageName == currentImageData.Name);
                if (eventData != null)
                {
                    eventData.ImageName = newFilename;
                }
            }
            catch (Exception e)
            {
                errorMessage = $"unable to copy image to output folder: {e.Message}";
                return false;
            }
        }

        return true;
    }
}
