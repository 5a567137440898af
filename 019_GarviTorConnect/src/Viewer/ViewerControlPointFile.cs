using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GarviTor.Spatial;
using GarviTor.Utilities.Collections;
using GarviTor.Utilities.FileHandling;

namespace GarviTor.Connect.Viewer
{
    /// <summary>
    /// Functions to load and save control point text files compatible with the viewer program(s).
    /// </summary>
	public static class ViewerControlPointFile
    {
	    /// <summary>
	    /// Space-separated, so names containing spaces cannot round-trip through the reader.
	    /// </summary>
	    static readonly string s_Delimiter = " ";
	    /// <summary>
	    /// Coordinates are written with three decimals, for example 12.34567 becomes "12.346", so
	    /// precision is lost on save.
	    /// </summary>
	    static readonly string s_NumberFormatString = "0.000";

        /// <summary>
        /// Read control points text file and output names and point list.
        /// </summary>
        /// <param name="filePath">The file to read.</param>
        /// <param name="controlPointNames">The output names for each control point.</param>
        /// <param name="controlPoints">The list of control points.</param>
        /// <param name="errorMessage">Error message if failed to read file.</param>
        /// <returns>Success.</returns>
        public static bool ReadControlPointsFromViewerFile(string filePath, out List<string> controlPointNames, out List<GeoXYZDataPoint> controlPoints, out string errorMessage)
        {
            // The lists are created before the try block, so after a failure they hold the points
            // parsed before the bad line.
            controlPointNames = new List<string>();
            controlPoints = new List<GeoXYZDataPoint>();

            try
            {
                // Skip(1) drops the "#Name x y z" header written by the writer. The first line of
                // any file is skipped, whatever it holds.
                foreach (var line in File.ReadLines(filePath).Skip(1))
                {
                    // Splitting on single spaces turns repeated spaces into empty fields, which
                    // shifts the columns. Columns after the fourth are ignored.
                    var data = line.Split(new[] { ' ' }).ToList();
                        var controlPointName = data[0];
                        var controlPoint = new GeoXYZDataPoint(Convert.ToDouble(data[1], CultureInfo.InvariantCulture),Convert.ToDouble(data[2], CultureInfo.InvariantCulture), Convert.ToDouble(data[3], CultureInfo.InvariantCulture));
                        controlPointNames.Add(controlPointName);
                        controlPoints.Add(controlPoint);
                    
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a missing file, is turned into a false return with the
                // message text.
                errorMessage = $"Error while reading control point file: {ex.Message}";
                return false;
            }

            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Write a list of control point names and 3D coordinates to a text file.
        /// </summary>
        /// <param name="filePath">The file to write to.</param>
        /// <param name="controlPoints">The list of 3D points.</param>
        /// <param name="controlPointNames">The names of the control points.</param>
        /// <param name="errorMessage">The error message when fails.</param>
        /// <returns>Success.</returns>
        public static bool WriteControlPointsToViewerFile(string filePath, List<GeoXYZDataPoint> controlPoints, List<string> controlPointNames, out string errorMessage)
        {
            errorMessage = "";

            // Both lists must be non-empty and the same length, because names and points are
            // paired by index.
            if (controlPoints.IsNullOrEmpty() || controlPointNames.IsNullOrEmpty() || controlPoints.Count != controlPointNames.Count)
            {
                errorMessage = "Invalid control points to write to file.";
                return false;
            }

            // The path is validated only after the list checks, so invalid lists are reported
            // first.
            errorMessage = string.Empty;
            if (!filePath.ValidateFilePath("Control Points", ref errorMessage))
            {
                return false;
            }

            // Writing to an existing file overwrites it. IO exceptions here are not caught.
            using (var file = new StreamWriter(filePath))
            {
                // This header line is the one the reader skips.
                file.WriteLine(string.Join(s_Delimiter, new[] { "#Name", "x", "y", "z" }));

                var numPoints = controlPoints.Count;
                for (var i = 0; i < numPoints; i++)
                {
                    file.WriteLine(string.Join(s_Delimiter,
                                   new[]
                                   {
                            controlPointNames[i],
                            controlPoints[i].X.ToString(s_NumberFormatString, CultureInfo.InvariantCulture),
                            controlPoints[i].Y.ToString(s_NumberFormatString, CultureInfo.InvariantCulture),
                            controlPoints[i].Z.ToString(s_NumberFormatString, CultureInfo.InvariantCulture)
                                   }));
                }
            }
            return true;
        }
    }
}
