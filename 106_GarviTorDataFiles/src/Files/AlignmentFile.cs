/*
 * Holds an alignment JSON file that names an input point cloud, an optional output cloud, two
 * control point files, a transformation and extra trajectory files to transform. ReadFromJson
 * deserialises the file through JsonFileIO. It then checks the metadata format and version, the
 * input cloud, any output path and each extra file pair in that order. It returns null with a
 * message at the first failure. The transformation is kept as the raw array from the JSON and as a
 * matrix rebuilt whenever that array is set.
 */
using GarviTor.Connect.Common;
using GarviTor.General.JsonUtilities;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.Transformations;
using GarviTor.Utilities.Collections;
using GarviTor.Utilities.FileHandling;
using MathNet.Numerics.LinearAlgebra;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;

namespace GarviTor.DataFiles.Files
{
  public class AlignmentFile
  {
    private const string s_FileFormat = "auto-control-point-aligner";
    private static readonly List<string> s_PermittedVersions = new List<string> { "1.0" };
    /// <summary>
    /// Backing field for TransformArray; it is ignored by JSON because the property carries the
    /// serialised name.
    /// </summary>
    [JsonIgnore] private double[] m_TransformationArray;

    [JsonProperty(PropertyName = "metadata", Required = Required.Always)]
    public JsonMetadata Metadata { get; set; }

    [JsonProperty(PropertyName = "pointCloudIn", Required = Required.Always)]
    public string LaszFileInPath { get; set; }

    [JsonProperty(PropertyName = "pointCloudOut")]
    public string LaszFileOutPath { get; set; }

    [JsonProperty(PropertyName = "georeferencedControlPoints", Required = Required.Always)]
    public string GeoreferencedControlPointsPath { get; set; }

    [JsonProperty(PropertyName = "extractedControlPoints", Required = Required.Always)]
    public string ExtractedControlPointsPath { get; set; }

    [JsonProperty(PropertyName = "transformationMatrix", Required = Required.Always)]
    public double[] TransformArray
    {
      get => m_TransformationArray;
      // Deserialisation passes through this setter, so the matrix is rebuilt on each read. Exactly
      // 16 values are turned into a matrix by ToTransformationMatrixFromRowMajor; null or any
      // other length leaves TransformationMatrix null while the raw array is still kept.
      set
      {
        m_TransformationArray = value;
        if (m_TransformationArray == null || m_TransformationArray.Length != 16)
        {
          TransformationMatrix = null;
        }
        else
        {
          TransformationMatrix = m_TransformationArray.ToTransformationMatrixFromRowMajor();
        }
      }
    }

    [JsonIgnore] public Matrix<double> TransformationMatrix { get; set; }

    [JsonProperty(PropertyName = "filesToTransform")]
    public List<FilePair> FilesToTransform { get; set; }

    public static AlignmentFile ReadFromJson(string fileToRead, out string errorMessage)
    {
      AlignmentFile alignmentFile = JsonFileIO<AlignmentFile>.ReadFromFile(fileToRead, "alignment", out errorMessage);
      // A non-empty message from the reader counts as failure even if an object came back.
      if (!string.IsNullOrEmpty(errorMessage)) { return null; }
      if (alignmentFile == null)
      {
        errorMessage = "Unexpected error reading JSON file.";
        return null;
      }

      if (alignmentFile.Metadata.Format != s_FileFormat)
      {
        errorMessage = "JSON file has wrong format specified.";
        return null;
      }

      if (!s_PermittedVersions.Contains(alignmentFile.Metadata.Version))
      {
        errorMessage = "JSON file version invalid.";
        return null;
      }

      // The checks stop at the first failure, so a bad input cloud hides any later problems.
      if (!LASZFileReadWrite.IsValidLasFile(alignmentFile.LaszFileInPath, out errorMessage))
      {
        errorMessage = PrependFilenameIfNotIncluded(errorMessage, alignmentFile.LaszFileInPath);
        return null;
      }

      // The output cloud is optional and is validated only when a path is given.
      if (!string.IsNullOrEmpty(alignmentFile.LaszFileOutPath) &&
        !FileUtilities.ValidateFilePath(alignmentFile.LaszFileOutPath, "point cloud output", ref errorMessage))
      {
        errorMessage = PrependFilenameIfNotIncluded(errorMessage, alignmentFile.LaszFileInPath);
        return null;
      }

      if (!alignmentFile.FilesToTransform.IsNullOrEmpty())
      {
        foreach (FilePair pair in alignmentFile.FilesToTransform)
        {
          if (pair == null)
          {
            errorMessage = PrependFilenameIfNotIncluded("Invalid pair of files to transform.", alignmentFile.LaszFileInPath);
            return null;
          }

          if (string.IsNullOrEmpty(pair.InputFilePath))
          {
            errorMessage = PrependFilenameIfNotIncluded("Missing input file for transform pair.", alignmentFile.LaszFileInPath);
            return null;
          }

          // The reader's own message is replaced by a fixed one naming the input cloud and the
          // rejected file.
          if (!RevoTrajectoryPoint.IsAValidTrajectoryFile(pair.InputFilePath, out errorMessage))
          {
            errorMessage = $"{Path.GetFileName(alignmentFile.LaszFileInPath)}: Additional file to transform " +
              $"({Path.GetFileName(pair.InputFilePath)}) is not a trajectory file.";
            return null;
          }

          // An empty output, or one equal to the input path, is not validated.
          if (!string.IsNullOrEmpty(pair.OutputFilePath) && pair.OutputFilePath != pair.InputFilePath &&
            !FileUtilities.ValidateFilePath(pair.OutputFilePath, "transformed output", ref errorMessage))
          {
            errorMessage = PrependFilenameIfNotIncluded(errorMessage, pair.OutputFilePath);
            return null;
          }
        }
      }

      return alignmentFile;
    }

    /// <summary>
    /// For example, the path "scans/site.laz" and the message "Bad header" give "\"site.laz\": Bad
    /// header"; a message that already contains site.laz is returned unchanged.
    /// </summary>
    private static string PrependFilenameIfNotIncluded(string message, string filePath)
    {
      string filename = Path.GetFileName(filePath);
      if (message.Contains(filename)) { return message; }
      else return $"\"{filename}\": {message}";
    }
  }
}
