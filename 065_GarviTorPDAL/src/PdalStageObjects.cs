/*
 * Builds the JSON objects for individual PDAL pipeline stages and writes complete pipeline files.
 * Stage helpers return JObjects, or lists of them for multi-stage steps, which callers collect in
 * order. WriteStagesToFile validates its inputs, puts the input file path in front of the stages
 * to form the pipeline array, and writes it to disk. Numbers are emitted as invariant-culture text
 * so that a locale with comma decimals cannot alter them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Newtonsoft.Json.Linq;

using GarviTor.General.Extensions;
using GarviTor.Utilities.Collections;

// PDAL stage element documentation
// https://pdal.io/en/1.4-maintenance/stages/
// https://pdal.io/en/latest/stages/filters.transformation.html#filters-transformation
// https://pdal.io/en/latest/stages/filters.crop.html#filters-crop

namespace GarviTor.PDAL
{
    public static class PdalStageObjects
    {
        public static JObject RotateMinus90AroundX()
        {
            // The 4x4 matrix is given row by row; its second and third rows map y to z and z to
            // -y. These are the same values RotateAroundX(-π/2) produces, up to rounding.
            return new JObject(
                new JProperty("type", "filters.transformation"),
                new JProperty("matrix", "1 0 0 0 0 0 1 0 0 -1 0 0 0 0 0 1"));
        }

        public static JObject RotatePlus90AroundX()
        {
            // The inverse of RotateMinus90AroundX: it maps y to -z and z to y, so applying both in
            // turn returns points to their original axes.
            return new JObject(
                new JProperty("type", "filters.transformation"),
                new JProperty("matrix", "1 0 0 0 0 0 -1 0 0 1 0 0 0 0 0 1"));
        }

        public static JObject VerticalCrop2D(double xmin, double xmax, double ymin, double ymax)
        {
            // Numbers are formatted with the invariant culture, so a comma decimal separator cannot
            // corrupt the bounds text.
            var bounds = FormattableString.Invariant($"([{xmin},{xmax}],[{ymin},{ymax}])");
            // Bounds 0..10 and 5..15 give "([0,10],[5,15])", read as the X range then the Y range;
            // Z is not limited.
            return new JObject(
                new JProperty("type", "filters.crop"),
                new JProperty("bounds", bounds));
        }

        public static List<JObject> HorizontalCrop2D(double xmin, double xmax, double ymin, double ymax)
        {
            // Wraps the crop in a minus then plus quarter turn about X. The Y bounds are therefore
            // tested against the original z, which turns the crop into a cut across height, and
            // the second rotation restores the axes.
            return new List<JObject>()
            {
                RotateMinus90AroundX(),
                VerticalCrop2D(xmin, xmax, ymin, ymax),
                RotatePlus90AroundX()
            };
        }

        public static List<JObject> ReduceNoise()
        {
            // Thins to one point per 0.01-unit voxel before the outlier search, so the search runs
            // over fewer points. The range limit then drops points with Classification 7, which is
            // the class filters.outlier gives to the points it marks.
            var list = new List<JObject>();
            // downsample to cube grid
            list.Add(new JObject(
                new JProperty("type", "filters.voxelcenternearestneighbor"),
                new JProperty("cell", 0.01)));

            //Attempt to remove noisy data - flying pixels statistical method
            list.Add(new JObject(
                new JProperty("type", "filters.outlier"),
                new JProperty("method", "statistical"),
                new JProperty("mean_k", 12),
                new JProperty("multiplier", 2.2)));

            // leave only ground points
            list.Add(new JObject(
                new JProperty("type", "filters.range"),
                new JProperty("limits", "Classification![7:7]")));

            return list;
        }

        public static JObject RotateAroundX(double angle)
        {
            // Row-major with rows for x, y, z and w; only the y and z rows mix. At π/2, (0, 1, 0)
            // goes to about (0, 0, 1).
            var rotationMatrix = new double[16];
            var cosa = Math.Cos(angle);
            var sina = Math.Sin(angle);
            rotationMatrix[0] = 1.0;
            rotationMatrix[5] = cosa;
            rotationMatrix[6] = -sina;
            rotationMatrix[9] = sina;
            rotationMatrix[10] = cosa;
            rotationMatrix[15] = 1.0;

            // Entries are written with the invariant culture and joined by spaces. Cosines near
            // zero appear in exponent notation rather than as 0.
            return new JObject(
                new JProperty("type", "filters.transformation"),
                new JProperty("matrix", string.Join(" ", Array.ConvertAll(rotationMatrix, v => v.ToString(CultureInfo.InvariantCulture)))));
        }

        public static JObject RotateAroundY(double angle)
        {
            // Keeps y and mixes x with z: at π/2, (1, 0, 0) goes to about (0, 0, -1).
            var rotationMatrix = new double[16];
            var cosa = Math.Cos(angle);
            var sina = Math.Sin(angle);
            rotationMatrix[0] = cosa;
            rotationMatrix[2] = sina;
            rotationMatrix[5] = 1.0;
            rotationMatrix[8] = -sina;
            rotationMatrix[10] = cosa;
            rotationMatrix[15] = 1.0;

            return new JObject(
                new JProperty("type", "filters.transformation"),
                new JProperty("matrix", string.Join(" ", Array.ConvertAll(rotationMatrix, v => v.ToString(CultureInfo.InvariantCulture)))));
        }

        public static JObject RotateAroundZ(double angle)
        {
            // Keeps z and mixes x with y: at π/2, (1, 0, 0) goes to about (0, 1, 0).
            var rotationMatrix = new double[16];
            var cosa = Math.Cos(angle);
            var sina = Math.Sin(angle);
            rotationMatrix[0] = cosa;
            rotationMatrix[1] = -sina;
            rotationMatrix[4] = sina;
            rotationMatrix[5] = cosa;
            rotationMatrix[10] = 1.0;
            rotationMatrix[15] = 1.0;

            return new JObject(
                new JProperty("type", "filters.transformation"),
                new JProperty("matrix", string.Join(" ", Array.ConvertAll(rotationMatrix, v => v.ToString(CultureInfo.InvariantCulture)))));
        }

        public static JObject Translate(double xTranslation, double yTranslation, double zTranslation)
        {
            // The offsets sit in the fourth column of each row, so (x, y, z) moves to (x +
            // xTranslation, y + yTranslation, z + zTranslation).
            return new JObject(
                new JProperty("type", "filters.transformation"),
                new JProperty("matrix", FormattableString.Invariant($"1 0 0 {xTranslation} 0 1 0 {yTranslation}  0 0 1 {zTranslation} 0 0 0 1")));
        }

        /// <summary>
        /// Sorts the points by their GPST.
        /// Points with lowest GPST values are written first.
        /// </summary>
        public static JObject SortByTime()
        {
            return new JObject(
                new JProperty("type", "filters.sort"),
                new JProperty("dimension", "GpsTime"),
                new JProperty("order", "ASC"));
        }

        public static JObject WriteToLaz(string lazFilePathOut)
        {
            // "forward" carries the input header's scale and offset through to the output instead
            // of choosing new ones.
            return new JObject(
                new JProperty("type", "writers.las"),
                new JProperty("compression", "lazzip"),
                new JProperty("forward", "scale, offset"),
                new JProperty("filename", lazFilePathOut));
        }
                                 
        /// <param name="resolutionInMetres">Double, the GSD</param>
        /// <param name="outputFilePath">Path with extension .tif</param>
        public static JObject ConvertToTiff(double resolutionInMetres, string outputFilePath)
        {
            // Each cell stores the count of points falling in it as a 16-bit integer, and TFW=YES
            // also writes a world file beside the TIFF.
            return new JObject(
                new JProperty("type", "writers.gdal"),
                new JProperty("resolution", resolutionInMetres.ToString(CultureInfo.InvariantCulture)),
                new JProperty("output_type", "count"),
                new JProperty("gdaldriver", "GTiff"),
                new JProperty("gdalopts", "TILED=NO,COMPRESS=ZIP,TFW=YES,NUM_THREADS=ALL_CPUS,PROFILE=BASELINE"),
                new JProperty("data_type", "int16"),
                new JProperty("filename", outputFilePath));
        }

        /// <summary>
        /// Keeps one point per cube of the given edge length; the size is passed as
        /// invariant-culture text.
        /// </summary>
        public static JObject DecimateWithVoxels(double decimationVoxelSize)
        {
            return new JObject(
                new JProperty("type", "filters.voxelcenternearestneighbor"),
                new JProperty("cell", decimationVoxelSize.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Json.NET expands the stage list into separate array items, giving ["input", stage1,
        /// stage2, ...]. PDAL treats the leading bare path as a reader chosen from the file name.
        /// </summary>
        private static JObject CreatePipelineObject(string inputFilePath, List<JObject> stages)
        {
            return new JObject(
                new JProperty("pipeline",
                    new JArray(
                        new JValue(inputFilePath),
                        stages)));
        }

        public static bool WriteStageToFile(string jsonFilePath, string inputFilePath, JObject stage,
            out string errorMessage)
        {
            return WriteStagesToFile(jsonFilePath, inputFilePath, new List<JObject>() { stage }, out errorMessage);
        }

        public static bool WriteStagesToFile(string jsonFilePath, string inputFilePath, List<JObject> stages,
            out string errorMessage)
        {
            errorMessage = "";
            // The checks run in order and return on the first failure: JSON path, then input path,
            // then an empty stage list. Nothing is written in those cases.
            if (string.IsNullOrEmpty(jsonFilePath))
            {
                errorMessage = "No Json file path defined for the PDAL pipeline configuration.";
                return false;
            }
            if (string.IsNullOrEmpty(inputFilePath))
            {
                errorMessage = "No input file path defined for the PDAL pipeline.";
                return false;
            }
            if (stages.IsNullOrEmpty())
            {
                errorMessage = "No stages defined for the PDAL pipeline.";
                return false;
            }

            // An existing file is overwritten. Any exception from building or writing becomes the
            // error message instead of being thrown.
            try
            {
                var pipelineObject = CreatePipelineObject(inputFilePath, stages);
                System.IO.File.WriteAllText(jsonFilePath, pipelineObject.ToString());
            }
            catch (Exception e)
            {
                errorMessage = $"Error trying to write PDAL Json file. ({e.Message})";
                return false;
            }
            return true;
        }
    }
}
