/*
 * Loads the two input point sets as named positions. Ground truth is first tried as a control
 * point file; if that read fails, it is read as a reference-point JSON file. Detections are always
 * read as reference-point JSON. A ground truth file that reads as a control point file but has
 * non-default headings or another extension is rewritten in the default layout with a .gs-control
 * extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.DataFiles.Files;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;

namespace GarviTor.Tools.ConstellationMatcher.Common;

internal class InputFileReader
{
    /// <summary>
    /// Returns false with a message on the first failure. On success, both lists are filled and
    /// each entry pairs a name with its X, Y and Z.
    /// </summary>
    public static bool Read(
        string groundTruthControlPointsFilePath,
        string detectedControlPointsFilePath,
        out List<ControlPoint> groundTruthControlPoints,
        out List<ControlPoint> detectedControlPoints,
        out string errorMessage)
    {
        // Both outputs start as null so every early return leaves them in a defined state.
        groundTruthControlPoints = null;
        detectedControlPoints = null;

        // read ground truth control points file (either .gs-control or .gs-refs.json)
        var groundTruthControlPointsFile = new ControlPointFile(groundTruthControlPointsFilePath);
        // Whether this read succeeds is what decides the format. A failure message from this
        // attempt is overwritten by the JSON read below.
        if (groundTruthControlPointsFile.Read(out errorMessage))
        {
            // input is already a .gs-control file (maybe with different ordering of columns)
            try
            {
                groundTruthControlPoints = groundTruthControlPointsFile.FileContents.ControlPoints;
                // For example, points.csv that reads successfully is saved again as
                // points.gs-control beside it, while the points already loaded are used as they
                // are.
                if (groundTruthControlPointsFile.FileContents.ColumnHeadings !=
                    ControlPointFileContents.DefaultColumnHeadings ||
                    Path.GetExtension(groundTruthControlPointsFilePath) != ".gs-control")
                {
                    // control point file must be converted, rewritten, or saved in the expected format
                    if (Path.GetExtension(groundTruthControlPointsFilePath) ==
                        ".gs-control")
                    {
                        // With a .gs-control extension only the headings differ. ChangeExtension
                        // then gives back the same path, so the original is deleted and replaced
                        // by the rewrite.
                        File.Delete(groundTruthControlPointsFilePath);
                    }

                    var groundTruthControlPointsNewFile =
                        new ControlPointFile(
                                Path.ChangeExtension(groundTruthControlPointsFilePath,
                                    ".gs-control"))
                            {
                                FileContents = new ControlPointFileContents(
                                    ControlPointFileContents.DefaultColumnHeadings, groundTruthControlPoints)
                            }
                            ;
                    if (!groundTruthControlPointsNewFile.Write(out errorMessage))
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches exceptions from the delete or the rewrite, such as missing write access,
                // and reports them as a validation failure.
                errorMessage =
                    "Error while validating existing/creating new ground truth control points file: " + ex.Message;
                return false;
            }
        }
        else
        {
            // input is a .gs-refs.json file
            groundTruthControlPoints = new List<ControlPoint>();
            var groundTruthControlPointsJsonFile = new GsRefJsonFile(groundTruthControlPointsFilePath);
            if (!groundTruthControlPointsJsonFile.Read(out errorMessage))
            {
                // The reader's own message is replaced by a fixed one, so its details are not
                // passed to the caller.
                errorMessage = "Could not read control point file. The formatting of the file is invalid.";
                return false;
            }

            foreach (var referencePoint in groundTruthControlPointsJsonFile.FileContents.ReferencePoints)
            {
                var name = referencePoint.Name;
                var x = referencePoint.ReferencePointData.X;
                var y = referencePoint.ReferencePointData.Y;
                var z = referencePoint.ReferencePointData.Z;
                // Only the name and X, Y and Z are copied; any other data in the JSON point is
                // dropped.
                groundTruthControlPoints.Add(new ControlPoint(name, new GeoXYZDataPoint(x, y, z)));
            }
        }

        // read the detected control points file
        var detectedControlPointsFile = new GsRefJsonFile(detectedControlPointsFilePath);
        if (!detectedControlPointsFile.Read(out errorMessage))
        {
            return false;
        }

        // Detections are converted the same way as JSON ground truth, keeping the file's order.
        detectedControlPoints = detectedControlPointsFile.FileContents.ReferencePoints.Select(x =>
                new ControlPoint(x.Name,
                    new GeoXYZDataPoint(x.ReferencePointData.X, x.ReferencePointData.Y, x.ReferencePointData.Z)))
            .ToList();

        // At this point errorMessage comes from the detected file read.
        return string.IsNullOrEmpty(errorMessage);
    }
}
