using System.Collections.Generic;
using GarviTor.General.JsonUtilities;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.Transformations;
using GarviTor.Utilities.Collections;
using GarviTor.Utilities.FileHandling;
using MathNet.Numerics.LinearAlgebra;
using Newtonsoft.Json;
using GarviTor.ZEB.Trajectory;
using TrajectoryFileUtilities = GarviTor.ZEB.Trajectory.TrajectoryFileUtilities;

namespace GarviTor.Tools.RigidCloudAligner.Common
{
    /// <summary>
    ///     Class to handle alignment file conventions. The file format is:
    ///     <code>
    ///  {
    ///   "metadata" : {
    ///     "format": "rigid-cloud-aligner",
    ///     "version": "1.0",
    ///     "name": "name",
    ///     "description": "description",
    ///     "createdTime": 1680014279555, // Epoch time since 1st January 1970
    ///     "source": {
    ///       "product": "ZEB Aligner",
    ///       "productVersion": "1.2.0.0"
    ///     }
    ///   },
    ///   "clouds": [
    ///   {
    ///     "cloudInPath": "C:\\path\\to\\input.laz",
    ///     "transformMatrix": [
    ///         0.1., 0.2, 0.3, ...
    ///     ],
    ///     "locked": false,
    ///     "cloudOutPath": "optional-cloud-output.laz",
    ///     "filesToTransform": [
    ///       {
    ///         "inputFilePath": "path-to-input-trajectory.traj",
    ///         "outputFilePath": "path-to-output-trajectory.traj"
    ///       }
    ///     ]
    ///   }
    ///  ]
    ///  }
    ///  </code>
    ///  
    ///  Metadata is not validated. Only clouds are validated as we must not attempt to process invalid clouds.
    /// </summary>
    public class CoarseAlignmentFile
    {
        /// <summary>
        /// This is compared case-sensitively with metadata.format.
        /// </summary>
        private const string s_FileFormat = "rigid-cloud-aligner";
        /// <summary>
        /// Add new version strings here once the reader supports them. Every other version is
        /// rejected.
        /// </summary>
        private static readonly List<string> s_PermittedVersions = new List<string> { "1.0" };

        /// <summary>
        ///     Metadata about the file.
        /// </summary>
        [JsonProperty(PropertyName = "metadata", Required = Required.Always)]
        public Metadata Metadata { get; set; }

        /// <summary>
        ///     List of clouds to process.
        /// </summary>
        [JsonProperty(PropertyName = "clouds", Required = Required.Always)]
        public List<CloudInputInformation> Clouds { get; set; }

        /// <summary>
        ///     Read a coarse alignment file from the specified JSON file.
        /// </summary>
        /// <param name="fileToRead">The file to read.</param>
        /// <param name="errorMessage">The error message returned from function.</param>
        /// <returns>CoarseAlignmentFile</returns>
        public static CoarseAlignmentFile ReadFromJson(string fileToRead, out string errorMessage)
        {
            CoarseAlignmentFile coarseAlignmentFile = JsonFileIO<CoarseAlignmentFile>.ReadFromFile(fileToRead, "coarse alignment", out errorMessage);
            // Deserialization errors, including missing required properties, come back through
            // errorMessage. Any non-empty message ends the read with a null result.
            if (!string.IsNullOrEmpty(errorMessage))
                return null;

            // A null result with no error message is still treated as a failure, so callers always
            // get either an object or a message.
            if (coarseAlignmentFile == null)
            {
                errorMessage = "Unexpected error reading JSON file.";
                return null;
            }
            // Metadata and Clouds are marked required, so after a successful read they can be
            // dereferenced here without null checks.
            if (coarseAlignmentFile.Metadata.Format != s_FileFormat)
            {
                errorMessage = "JSON file has wrong format specified.";
                return null;
            }
            // The version must match one of the listed strings exactly, for example "1.0". A value
            // such as "1" is rejected.
            if (!s_PermittedVersions.Contains(coarseAlignmentFile.Metadata.Version))
            {
                errorMessage = "JSON file version invalid.";
                return null;
            }

            // Alignment needs a reference cloud and at least one cloud to move, so a list of fewer
            // than two is refused before any per-cloud checks.
            if (coarseAlignmentFile.Clouds.Count < 2)
            {
                errorMessage = "Need at least 2 clouds to perform alignment.";
                return null;
            }

            // The clouds are validated in file order, and the read stops at the first invalid
            // cloud. A null result always comes with errorMessage set.
            foreach (CloudInputInformation cloudInputInformation in coarseAlignmentFile.Clouds)
            {
                // The locked check looks at the derived matrix, not the raw array. A locked cloud
                // whose array does not have 16 values therefore passes this check. This check runs
                // before any file access, so a conflicting cloud is rejected without touching the
                // disk.
                if (cloudInputInformation.Locked && cloudInputInformation.TransformationMatrix != null)
                {
                    errorMessage = PrependFilenameIfNotIncluded("Cloud marked as locked but transformation matrix is defined.", cloudInputInformation.CloudInPath);
                    return null;
                }

                // The input cloud must be a readable LAS/LAZ file. Any error text from the check
                // is kept and prefixed with the cloud's file name.
                if (!LASZFileReadWrite.IsValidLasFile(cloudInputInformation.CloudInPath, out errorMessage))
                {
                    errorMessage = PrependFilenameIfNotIncluded(errorMessage, cloudInputInformation.CloudInPath);
                    return null;
                }

                // This condition comes down to: the output path is validated unless the cloud is
                // locked and has no output path. An unlocked cloud must always name a valid
                // output, because it will be rewritten. A locked cloud needs one only when it is
                // to be copied out.
                if ((cloudInputInformation.Locked && !string.IsNullOrEmpty(cloudInputInformation.CloudOutPath)) ||
                    !cloudInputInformation.Locked)
                {
                    if (!FileUtilities.ValidateFilePath(cloudInputInformation.CloudOutPath,
                                                        "cloud output",
                                                        ref errorMessage))
                    {
                        errorMessage = PrependFilenameIfNotIncluded(errorMessage, cloudInputInformation.CloudInPath);
                        return null;
                    }
                }

                // A missing or empty list means no extra files, which is accepted. Each entry is
                // checked in order, and the first bad pair stops the whole read.
                if (!CollectionUtilities.IsNullOrEmpty(cloudInputInformation.FilesToTransform))
                {
                    foreach (FilePair filePair in cloudInputInformation.FilesToTransform)
                    {
                        // A JSON null inside the array deserializes to a null entry. It is
                        // rejected before its paths are read.
                        if (filePair == null)
                        {
                            errorMessage = PrependFilenameIfNotIncluded("Invalid pair of files to transform.", cloudInputInformation.CloudInPath);
                            return null;
                        }
                        if (string.IsNullOrEmpty(filePair.InputFilePath))
                        {
                            errorMessage = PrependFilenameIfNotIncluded("Missing input file for transform pair.", cloudInputInformation.CloudInPath);
                            return null;
                        }
                        if (string.IsNullOrEmpty(filePair.OutputFilePath))
                        {
                            errorMessage = PrependFilenameIfNotIncluded("Missing output file for transform pair.", cloudInputInformation.CloudInPath);
                            return null;
                        }
                        if (!TrajectoryFileUtilities.IsAValidTrajectoryFile(filePair.InputFilePath))
                        {
                            // This message is built directly rather than through
                            // PrependFilenameIfNotIncluded, so it names both the cloud and the
                            // trajectory file. For example: "a.laz: Additional file to transform
                            // (t.traj) is not a trajectory file."
                            errorMessage = string.Concat(System.IO.Path.GetFileName(cloudInputInformation.CloudInPath),
                                                         ": Additional file to transform (",
                                                         System.IO.Path.GetFileName(filePair.InputFilePath),
                                                         ") is not a trajectory file.");
                            return null;
                        }
                        if (!FileUtilities.ValidateFilePath(filePair.OutputFilePath,
                                                            "transformed output",
                                                            ref errorMessage))
                        {
                            // The output path's file name is prefixed here, not the cloud's, so
                            // the message points at the entry that failed.
                            errorMessage = PrependFilenameIfNotIncluded(errorMessage, filePair.OutputFilePath);
                            return null;
                        }
                    }
                }
            }

            // Every cloud and every extra file has passed its checks by this point.
            return coarseAlignmentFile;
        }

        /// <summary>
        /// Builds an error message that names the file at fault, using only the file name and not
        /// the full path.
        /// </summary>
        private static string PrependFilenameIfNotIncluded(string message, string filePath)
        {
            string filename = System.IO.Path.GetFileName(filePath);
            // The file name is added only when the message does not already contain it. Helpers
            // that already name the file therefore do not get it twice. For example, "a.laz" with
            // "bad header" becomes "\"a.laz\": bad header".
            return message.Contains(filename) ? message : "\"" + filename + "\": " + message;
        }
    }

    /// <summary>
    ///     Metadata for the aligner file.
    /// </summary>
    public class Metadata
    {
        /// <summary>
        ///     The JSON format. Must be "rigid-cloud-aligner".
        /// </summary>
        [JsonProperty(PropertyName = "format", Required = Required.Always)]
        public string Format { get; set; }

        /// <summary>
        ///     The version of the JSON file.
        /// </summary>
        [JsonProperty(PropertyName = "version", Required = Required.Always)]
        public string Version { get; set; }

        /// <summary>
        ///     The name of the alignment file.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        ///     The description of the alignment file.
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        ///     The epoch time it was created - used to track out of sync alignment files.
        /// </summary>
        [JsonProperty(PropertyName = "createdTime")]
        public long CreatedTime { get; set; }

        /// <summary>
        ///     The source of the coarse alignment file. The product used to create the file.
        /// </summary>
        [JsonProperty(PropertyName = "source")]
        public Source Source { get; set; }
    }

    /// <summary>
    ///     The source of the alignment file - the product that created the file.
    /// </summary>
    public class Source
    {
        /// <summary>
        ///     Which product the file is from.
        /// </summary>
        [JsonProperty(PropertyName = "product")]
        public string Product { get; set; }

        /// <summary>
        ///     The version of the product that created the file.
        /// </summary>
        [JsonProperty(PropertyName = "productVersion")]
        public string ProductVersion { get; set; }
    }

    /// <summary>
    ///     Class that holds all the information required to define a cloud in the alignment file.
    /// </summary>
    public class CloudInputInformation
    {
        /// <summary>
        /// This is the backing store for TransformArray. It is kept so the array given in the file
        /// round-trips to JSON unchanged.
        /// </summary>
        private double[] m_TransformationArray;

        /// <summary>
        ///     The input cloud to transform.
        /// </summary>
        [JsonProperty(PropertyName = "cloudInPath", Required = Required.Always)]
        public string CloudInPath { get; set; }

        /// <summary>
        ///     An array representing the transformation matrix.
        /// </summary>
        [JsonProperty(PropertyName = "transformMatrix")]
        public double[] TransformArray
        {
            get => m_TransformationArray;
            set
            {
                m_TransformationArray = value;
                // Only an array of exactly 16 values yields a matrix, read in row-major order as a
                // 4x4 transform. A null array, or one of any other length, leaves
                // TransformationMatrix null without an error. The reader below therefore treats
                // such a cloud as having no transform.
                if (m_TransformationArray == null || m_TransformationArray.Length != 16)
                    TransformationMatrix = null;
                else
                    TransformationMatrix = Transformations.ToTransformationMatrixFromRowMajor(m_TransformationArray);
            }
        }

        /// <summary>
        ///     The actual transformationMatrix derived from the transform array. Ignored for serialization to JSON.
        /// </summary>
        [JsonIgnore]
        public Matrix<double> TransformationMatrix { get; set; }

        /// <summary>
        ///     Is this cloud locked (i.e. should it not be modified at all and output to the output location defined).
        /// </summary>
        [JsonProperty(PropertyName = "locked")]
        public bool Locked { get; set; }

        /// <summary>
        ///     The location to output the cloud.
        /// </summary>
        [JsonProperty(PropertyName = "cloudOutPath")]
        public string CloudOutPath { get; set; }

        /// <summary>
        ///     List of additional files that require the same transformation.
        /// </summary>
        [JsonProperty(PropertyName = "filesToTransform")]
        public List<FilePair> FilesToTransform { get; set; }
    }

    /// <summary>
    ///     Simple class to define a pair of file locations - the input and the output.
    /// </summary>
    public class FilePair
    {
        /// <summary>
        ///     The input file path.
        /// </summary>
        [JsonProperty(PropertyName = "inputFilePath")]
        public string InputFilePath { get; set; }

        /// <summary>
        ///     The output file path.
        /// </summary>
        [JsonProperty(PropertyName = "outputFilePath")]
        public string OutputFilePath { get; set; }
    }
}
