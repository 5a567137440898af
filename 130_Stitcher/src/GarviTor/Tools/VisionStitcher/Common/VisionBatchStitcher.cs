/*
 * Finds forward and rearward camera images in an input folder, pairs them by sequence number and
 * stitches or projects each pair into numbered output files. GetImagePathsAndTimes must run first:
 * it reads a video time offset, builds the ordered and optionally sampled pair list keyed by
 * offset-adjusted time, and assigns each pair its output path. BatchStitch then takes that
 * dictionary by ref, lazily builds a projector, builds a fresh stitcher, and processes pairs
 * sequentially or in parallel through StitchAndOrProjectFilePair. In parallel mode, failed pairs
 * are dropped from the caller's dictionary before the optional image time file is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using GarviTor.Connect.Viewer;
using GarviTor.General.FileHandling;
using GarviTor.General.Logging;
using GarviTor.ImageProcessing.Projecting;
using GarviTor.ImageProcessing.Stitching;
using Stitcher.Common;
using Stitcher.Common.Factories;
using GarviTor.Utilities.Collections;
using GarviTor.Utilities.FileHandling;
using GarviTor.Zeb.FileHandling;
using GarviTor.Vision;

namespace GarviTor.Tools.VisionStitcher.Common
{
    /// <summary>Stitches batches of images.</summary>
    public class VisionBatchStitcher
    {
        /// <summary>Image time file filter.</summary>
        public static string ImageTimeFileFilter => "JSON Files (*.json)|*.json";
        private const string s_PanoImagePrefix = "p";
        private const string s_ProjectedForwardImagePrefix = "f";
        private const string s_ProjectedRearwardImagePrefix = "r";
        /// <summary>
        /// Built from the const digit count, so declaration order does not matter; with 6 digits
        /// the format is "000000", turning index 42 into "000042".
        /// </summary>
        private static readonly string s_ProcessedFileNameFormatString = new string('0', s_DigitsInStitchedFileName);
        private const int s_DigitsInStitchedFileName = 6;
        /// <summary>
        /// Matches a lowercased file name of the pano prefix, exactly six digits and the JPG
        /// extension, e.g. "p000042" followed by the extension; the two patterns below differ only
        /// in prefix.
        /// </summary>
        private static readonly Regex s_StitchedImageFileNamePattern = new Regex($@"^({s_PanoImagePrefix}\d{{{s_DigitsInStitchedFileName}}})({FileTypeUtilities.JPGFileExtension})$");
        private static readonly Regex s_ProjectedForwardImageFileNamePattern = new Regex($@"^({s_ProjectedForwardImagePrefix}\d{{{s_DigitsInStitchedFileName}}})({FileTypeUtilities.JPGFileExtension})$");
        private static readonly Regex s_ProjectedRearwardImageFileNamePattern = new Regex($@"^({s_ProjectedRearwardImagePrefix}\d{{{s_DigitsInStitchedFileName}}})({FileTypeUtilities.JPGFileExtension})$");
        /// <summary>
        /// Static, so one lock guards the parallel counters for every instance of this class.
        /// </summary>
        private static readonly object m_UpdateLock = new object();
        
        /// <summary>Image pair.</summary>
        public class ImagePair
        {
            /// <summary>Forward file path.</summary>
            public string ForwardFilePath;
            /// <summary>Rearward file path.</summary>
            public string RearwardFilePath;
            /// <summary>Stitched file path.</summary>
            public string StitchedFilePath;
            /// <summary>Projected forward file path.</summary>
            public string ProjectedForwardFilePath;
            /// <summary>Projected rearward file path.</summary>
            public string ProjectedRearwardFilePath;
            /// <summary>Image time.</summary>
            public double? ImageTime;

            /// <summary>Checks validity.</summary>
            /// <returns>True/false.</returns>
            public bool IsValid()
            {
                // Only the forward and rearward paths and the time (set only by a forward file)
                // are required; the output paths are not checked.
                return !string.IsNullOrEmpty(ForwardFilePath)
                    && !string.IsNullOrEmpty(RearwardFilePath)
                    && ImageTime.HasValue;
            }
        }

        /// <summary>Does the given folder contain stitched files.</summary>
        /// <param name="folder">Folder to search.</param>
        public static bool FolderContainsStitchedFiles(string folder)
        {
            // A missing folder yields false rather than an enumeration exception; the two checks
            // below behave the same way.
            if (!Directory.Exists(folder)) return false;
            return Directory.EnumerateFiles(folder)
                .Any(x => s_StitchedImageFileNamePattern.IsMatch(Path.GetFileName(x.ToLower())));
        }

        /// <summary>Does the given folder contain projected forward lens image files.</summary>
        /// <param name="folder">Folder to search.</param>
        public static bool FolderContainsProjectedForwardLensFiles(string folder)
        {
            if (!Directory.Exists(folder)) return false;
            return Directory.EnumerateFiles(folder)
                .Any(x => s_ProjectedForwardImageFileNamePattern.IsMatch(Path.GetFileName(x.ToLower())));
        }

        /// <summary>Does the given folder contain projected rearward image files.</summary>
        /// <param name="folder">Folder to search.</param>
        public static bool FolderContainsProjectedRearwardLensFiles(string folder)
        {
            if (!Directory.Exists(folder)) return false;
            return Directory.EnumerateFiles(folder)
                .Any(x => s_ProjectedRearwardImageFileNamePattern.IsMatch(Path.GetFileName(x.ToLower())));
        }

        /// <summary>Gets the file filter in the folder.</summary>
        /// <param name="fileToBaseOn">Files system object to search.</param>
        public static string GetFilterBasedOnExtension(string fileToBaseOn)
        {
            // Extension comparison is case-insensitive because the extension is lowercased first;
            // anything other than JPG or PNG gets both filters joined with "|".
            if (Path.GetExtension(fileToBaseOn).ToLower() == FileTypeUtilities.JPGFileExtension)
                return FileTypeUtilities.JPGFileFilter;
            if (Path.GetExtension(fileToBaseOn).ToLower() == FileTypeUtilities.PNGFileExtension)
                return FileTypeUtilities.PNGFileFilter;
            return FileTypeUtilities.JPGFileFilter + "|" + FileTypeUtilities.PNGFileFilter;
        }

        /// <summary>
        /// Holds every folder, file and stitching option this class reads; it is not copied.
        /// </summary>
        private readonly ImageStitchingSettings m_ImageStitchingSettings;
        private readonly Logger m_Logger;
        /// <summary>
        /// Created on the first successful BatchStitch and reused by later calls on this instance.
        /// </summary>
        private ImageProjector m_Projector;
        /// <summary>
        /// Replaced on every BatchStitch call, then shared by all pairs of that batch.
        /// </summary>
        private IImageStitcher m_Stitcher;
        /// <summary>
        /// Set to the stitched output folder in BatchStitch and handed to each ProjectAndStitcher.
        /// </summary>
        private string m_ProcessingFolder = "";

        /// <summary>Constructor.</summary>
        /// <param name="imageStitchingSettings">Image stitcher settings.</param>
        /// <param name="logger">Logger.</param>
        public VisionBatchStitcher(ImageStitchingSettings imageStitchingSettings, Logger logger)
        {
            m_ImageStitchingSettings = imageStitchingSettings;
            m_Logger = logger;
        }

        /// <summary>Gets image paths and times.</summary>
        /// <param name="allValidJpgFiles">Keyvalue pair containing image times as keys, and image fles as values.</param>
        /// <param name="errorMessage">Error message.</param>
        public bool GetImagePathsAndTimes(out Dictionary<double, ImagePair> allValidJpgFiles, out string errorMessage)
        {
            // Assigned before the early return so the out parameter is always set, leaving callers
            // an empty dictionary on failure.
            allValidJpgFiles = new Dictionary<double, ImagePair>();
            double timeOffset;
            if (!GetTimeOffset(out timeOffset))
            {
                errorMessage = "Could not find the image time offset value from file.";
                return false;
            }

            // The offset is subtracted from each forward image time to form the dictionary keys.
            return GetFileProcessingList(
                timeOffset,
                out allValidJpgFiles,
                out errorMessage);
        }

        /// <summary>Batch stitch.</summary>
        public bool BatchStitch(ref Dictionary<double, ImagePair> imagePairs, 
            out int batchImageFilesThatCouldntBeDeleted, out int batchScriptsThatCouldntBeDeleted,
            out string errorMessage)
        {
            errorMessage = "";
            batchImageFilesThatCouldntBeDeleted = 0;
            batchScriptsThatCouldntBeDeleted = 0;

            // Checks run in dependency order: stitching parameters are needed by both factories
            // below, so they are checked first.
            if (m_ImageStitchingSettings.StitchingParameters == null)
            {
                errorMessage = "No stitching parameters defined.";
                return false;
            }

            // A calibration file is only required while no projector exists yet; a reused
            // projector skips this check.
            if ((m_Projector == null)
                && string.IsNullOrEmpty(m_ImageStitchingSettings.CameraCalibrationFileIn))
            {
                errorMessage = "No projector or camera calibration file specified.";
                return false;
            }

            if (m_Projector == null)
            {
                m_Projector = ProjectorFactory.CreateProjector(
                    m_ImageStitchingSettings.StitchingParameters,
                    m_ImageStitchingSettings.CameraCalibrationFileIn,
                    m_ImageStitchingSettings.ForwardLensExposure,
                    m_ImageStitchingSettings.RearwardLensExposure,
                    m_Logger.Info,
                    out errorMessage);
            }

            // The factory reports its problem through errorMessage, so a null projector returns
            // false with that message.
            if (m_Projector == null) return false;

            m_Stitcher = StitcherFactory.CreateStitcher(
                m_ImageStitchingSettings.StitchingParameters.SelectedBlending,
                m_Logger.Info,
                out errorMessage);

            if (m_Stitcher == null) return false;

            // Taken before any failures are removed, so progress and the 10% threshold use the
            // original batch size.
            var filePairsOrSinglesCount = imagePairs.Count();

            // Creates the output folder if needed; an existing folder is left as it is.
            Directory.CreateDirectory(m_ImageStitchingSettings.StitchedImagesFolderOut);
            m_ProcessingFolder = m_ImageStitchingSettings.StitchedImagesFolderOut;

            m_Logger.Info("Stitching images...");
            var processCounter = 0;
            var totalImageFilesThatCouldntBeDeleted = 0;
            var totalScriptsThatCouldntBeDelete = 0;

            if (m_ImageStitchingSettings.StitchingParameters.SelectedProcessing == StitchingParameters.ProcessingType.Parallel)
            {
                // Set for the whole process and inherited by any child process, limiting
                // OpenMP-style libraries that honour it to two threads while several pairs run at
                // once.
                Environment.SetEnvironmentVariable("OMP_NUM_THREADS", "2");

                // A setting of 0 means use one worker per logical processor.
                var maxParallelProcesses = m_ImageStitchingSettings.MaxParallelProcesses != 0 ?
                    m_ImageStitchingSettings.MaxParallelProcesses :
                    Environment.ProcessorCount;

                // Each pair maps to (stitched path, message), with an empty message on success, so
                // the failures are those with a non-empty message.
                var failures = imagePairs.AsParallel().WithDegreeOfParallelism(maxParallelProcesses)
                    .Select(x =>
                    {
                        var success = StitchAndOrProjectFilePair(
                            x.Value,
                            out int imageFilesThatCouldntBeDeleted, out int scriptsThatCouldntBeDeleted,
                            out string failureMessage
                        );

                        // The counter and deletion totals are updated under the lock because
                        // several workers finish concurrently.
                        lock (m_UpdateLock)
                        {
                            processCounter++;
                            totalImageFilesThatCouldntBeDeleted += imageFilesThatCouldntBeDeleted;
                            totalScriptsThatCouldntBeDelete += scriptsThatCouldntBeDeleted;
                        }

                        if (!success)
                        {
                            m_Logger.Warning($"FAILED to process image {processCounter} of {filePairsOrSinglesCount}...");
                            return new KeyValuePair<string, string>(x.Value.StitchedFilePath, 
                                $"Image {processCounter} Error:{Environment.NewLine}{failureMessage}");
                        }

                        m_Logger.Info($"Processed image {processCounter} of {filePairsOrSinglesCount}...");
                        return new KeyValuePair<string, string>(x.Value.StitchedFilePath, "");
                    })
                    .ToList()
                    .Where(x => !string.IsNullOrEmpty(x.Value));
                
                if (!failures.IsNullOrEmpty())
                {
                    errorMessage = string.Join("\r\n", failures.Select(x => x.Value));
                    // For example, with 50 pairs, 5 failures (not above 5.0) lets processing
                    // continue while 6 failures aborts the batch.
                    if (failures.Count() > filePairsOrSinglesCount * 0.1) //Check 10% of total didn't fail - then there's a problem
                    {
                        m_Logger.Error("More than 10% of image stitching failed.");
                        return false;
                    }

                    m_Logger.Warning($"{failures.Count()} failure{(failures.Count() > 1 ? "s" : "")} occurred - continuing with processing.");
                    // Failed pairs are removed from the caller's dictionary, matched by stitched
                    // path, so the time file below lists only images that were produced.
                    foreach (var failure in failures)
                    {
                        try
                        {
                            var itemToRemove = imagePairs.First(x => x.Value.StitchedFilePath == failure.Key);
                            imagePairs.Remove(itemToRemove.Key);
                        }
                        catch
                        {
                            //Ignore
                        }
                    }
                }
            }
            else
            {
                // Sequential mode stops at the first failing pair and returns that pair's error,
                // unlike the parallel branch, which tolerates a small share of failures.
                foreach (var imagePair in imagePairs)
                {
                    m_Logger.Info($"Processing {++processCounter} of {filePairsOrSinglesCount}...");
                    if (!StitchAndOrProjectFilePair(
                            imagePair.Value,
                            out int imageFilesThatCouldntBeDeleted, out int scriptsThatCouldntBeDeleted,
                            out errorMessage))
                    {
                        return false;
                    }

                    totalImageFilesThatCouldntBeDeleted += imageFilesThatCouldntBeDeleted;
                    totalScriptsThatCouldntBeDelete += scriptsThatCouldntBeDeleted;
                }
            }

            // Written after processing so each entry pairs the adjusted time key with its stitched
            // path, tagged as a static image.
            if (!string.IsNullOrEmpty(m_ImageStitchingSettings.ImageTimeFileOut))
            {
                if (!ImagePathAndTime.WriteToFile(
                        m_ImageStitchingSettings.ImageTimeFileOut,
                        imagePairs.Select(x => new ImagePathAndTime(
                            x.Key,
                            x.Value.StitchedFilePath,
                            ConnectImagePoseFile.ImageType.StaticImage)).ToList(),
                        out errorMessage))
                {
                    return false;
                }
            }

            // Counts are copied to the out parameters only on full success; earlier returns leave
            // them at zero.
            batchImageFilesThatCouldntBeDeleted = totalImageFilesThatCouldntBeDeleted;
            batchScriptsThatCouldntBeDeleted = totalScriptsThatCouldntBeDelete;
            m_Logger.Info("Stitching complete.");
            return true;
        }

        /// <summary>
        /// Tries the Horizon YAML reader first and falls back to the diagnostics reader on the same
        /// input file; offset stays 0 when both fail.
        /// </summary>
        private bool GetTimeOffset(out double timeOffset)
        {
            timeOffset = 0;
            if (HorizonVideoYamlHandler.GetVideoTimes(
                m_ImageStitchingSettings.VideoTimeFileIn,
                out var videoStartTime,
                out var videoEndTime,
                out var timeOffsetString)
            || DiagnosticsFileHandler.GetVideoTimes(m_ImageStitchingSettings.VideoTimeFileIn,
                out videoStartTime,
                out videoEndTime,
                out timeOffsetString))
            {
                // The offset is the start time minus the average frame time the handlers give. The
                // Horizon YAML reader is tried first, and the diagnostics reader runs only when
                // that one fails.
                timeOffset = videoStartTime - videoEndTime;
                // The result here is start time minus end time as both readers return them.
                return true;
            }

            return false;
        }

        private bool GetFileProcessingList(double imageTimeOffset,
            out Dictionary<double, ImagePair> imagePairs,
            out string errorMessage)
        {
            // Only files whose lowercased extension is in the known image extension list are
            // considered; subfolders are not searched.
            var allImages = Directory
                .EnumerateFiles(m_ImageStitchingSettings.ImagesFolderIn)
                .Where(x => StitcherUtilities.ImageFileExtensionsLower.Contains(Path.GetExtension(x).ToLower()))
                .ToList();

            // Groups forward and rearward files by the sequence number parsed from each name.
            var imageIds = new Dictionary<string, ImagePair>();
            imagePairs = new Dictionary<double, ImagePair>();

            double imageTime = 0;
            string sequenceNumber = null;
            char imageType = default;
            foreach (var file in allImages)
            {
                //Gets the time and sequence number from the file name
                RawVisionFileUtilities.GetImageIdValues(Path.GetFileName(file), out imageTime, out sequenceNumber, out imageType);
                // Files whose parsed type letter is not an accepted input suffix are skipped.
                if (!StitcherUtilities.InputFileSuffices.Contains(imageType)) continue;
                // JPG and PNG files are checked for a real file header, so truncated or
                // mislabelled files never form a pair.
                if (Path.GetExtension(file).ToLower() == FileTypeUtilities.JPGFileExtension
                    && !JpegFileUtilites.HasJpegHeader(file)) continue;
                if (Path.GetExtension(file).ToLower() == FileTypeUtilities.PNGFileExtension
                    && !PngFileUtilites.HasPngHeader(file)) continue;
                if (!imageIds.ContainsKey(sequenceNumber))
                    imageIds.Add(sequenceNumber, new ImagePair());
                // Only the forward file carries the image time; any other accepted suffix fills
                // the rearward slot, and a later file with the same sequence and type overwrites
                // the earlier one.
                if (imageType == StitcherUtilities.ForwardFileSuffix)
                {
                    imageIds[sequenceNumber].ForwardFilePath = file;
                    imageIds[sequenceNumber].ImageTime = imageTime;
                }
                else
                    imageIds[sequenceNumber].RearwardFilePath = file;
            }

            if (imageIds.Count > 0)
            {
                // Drops incomplete pairs and orders the rest by forward image time, which sets the
                // output numbering.
                imageIds = imageIds
                    .Where(x => x.Value.IsValid())
                    .OrderBy(x => x.Value.ImageTime)
                    .ToDictionary(x => x.Key, x => x.Value);
            }

            var numberOfIdPairs = imageIds.Count;
            if (numberOfIdPairs < 1)
            {
                errorMessage = "No forward/rearward file pairs found in the folder.";
                return false;
            }
            
            // Without sampling, output numbers are simply 0..n-1 in time order.
            var renameIndex = Enumerable.Range(0, numberOfIdPairs).ToList();
            if (m_ImageStitchingSettings.ImageSampling > 1)
            {
                renameIndex = new List<int>();
                var sampledDictionary = new Dictionary<string, ImagePair>();
                // If there are fewer pairs than the sampling step, only the earliest pair is kept,
                // numbered 0.
                if (numberOfIdPairs < m_ImageStitchingSettings.ImageSampling)
                {
                    sampledDictionary = imageIds.Take(1).ToDictionary(x => x.Key, x => x.Value);
                    renameIndex.Add(0);
                }
                else
                {
                    var dictionaryIndex = 0;
                    var sampleIndex = 0;
                    foreach (var kvp in imageIds)
                    {
                        // Keeps every Nth pair: with sampling 3 and 7 pairs, positions 2 and 5 are
                        // kept, so output numbers stay tied to their unsampled positions.
                        if (++sampleIndex >= m_ImageStitchingSettings.ImageSampling)
                        {
                            sampledDictionary.Add(kvp.Key, kvp.Value);
                            renameIndex.Add(dictionaryIndex);
                            sampleIndex = 0;
                        }

                        dictionaryIndex++;
                    }
                }

                imageIds = sampledDictionary;
            }
            
            var i = 0;
            foreach (var kvp in imageIds)
            {
                // The output number comes from renameIndex in step with this loop, and the
                // extension is copied from the forward file, giving e.g. "p000005" plus ".jpg".
                var forwardFileName = renameIndex[i++].ToString(s_ProcessedFileNameFormatString) + Path.GetExtension(kvp.Value.ForwardFilePath);
                kvp.Value.StitchedFilePath = Path.Combine(m_ImageStitchingSettings.StitchedImagesFolderOut,
                    $"{s_PanoImagePrefix}{forwardFileName}");
                // Keys are adjusted times; two pairs with the same adjusted time make Add throw an
                // ArgumentException.
                imagePairs.Add(kvp.Value.ImageTime.Value - imageTimeOffset, kvp.Value);
            }

            errorMessage = "";
            return true;
        }

        private bool StitchAndOrProjectFilePair(ImagePair imagePair,
            out int imageFilesThatCouldntBeDeleted, out int scriptsThatCouldntBeDeleted, out string errorMessage)
        {
            // Each call builds its own ProjectAndStitcher, while the projector, stitcher and
            // processing folder are shared by all pairs, including those running in parallel.
            var projectAndStitcher = new ProjectAndStitcher(
                m_Projector,
                m_Stitcher,
                imagePair.ForwardFilePath,
                imagePair.RearwardFilePath,
                m_ProcessingFolder);
            
            // The projected paths are passed as stored on the pair; GetFileProcessingList never
            // sets them.
            return projectAndStitcher.ProcessFilePair(
                imagePair.StitchedFilePath,
                imagePair.ProjectedForwardFilePath,
                imagePair.ProjectedRearwardFilePath,
                out imageFilesThatCouldntBeDeleted, out scriptsThatCouldntBeDeleted, out errorMessage);
        }
    }
}
