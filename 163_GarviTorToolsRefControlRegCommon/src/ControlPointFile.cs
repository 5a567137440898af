/*
 * Reads and writes comma-separated x,y,z control point files as lists of GeoXYZDataPoint. Reading
 * validates the path, drops empty lines, skips one header line and parses each remaining line into
 * three invariant-culture doubles. Writing emits the header line and then one line per point with
 * four decimal places. It can prefix each line with a generated name. Each method reports its
 * result as a bool plus an error message.
 */
using GarviTor.DataFiles.Files;
using GarviTor.Spatial;
using GarviTor.Utilities.FileHandling;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;


namespace GarviTor.Tools.RefControlReg.Common
{
	public class ControlPointFile
	{
		/// <summary>
		/// Each data line must split on the delimiter into exactly this many tokens, so a line
		/// carrying an extra name column, or a trailing comma, is rejected.
		/// </summary>
		private static readonly int s_ElementsPerFileLine = 3;
		private static readonly char s_FileDelimiter = ',';
		private static readonly int s_HeaderLines = 1;
		private static readonly string s_FileHeaderLine = "x,y,z";

		public static bool ReadControlPointsFromFile(string filePath, out IList<GeoXYZDataPoint> controlPoints, out string errorMessage)
		{
			controlPoints = null;
			if (!FileUtilities.ValidateFileForReading(filePath, "control point", out errorMessage))
			{
				return false;
			}

			// Only truly empty lines are dropped; a line of spaces stays and fails the token check
			// later.
			var lines = File.ReadLines(filePath).Where(x => !string.IsNullOrEmpty(x));
			// The count includes the header, so at least two non-empty lines are needed: a file
			// holding only "x,y,z" gives 1 < 2 and is reported as having no points. The header
			// itself is skipped without comparing it to s_FileHeaderLine.
			if (lines == null || lines.Count() < s_HeaderLines + 1)
			{
				errorMessage = "No points in control point file.";
				return false;
			}

			try
			{
				// ToList forces the lazy parsing to run inside the try, so format errors from any
				// line are caught here.
				controlPoints = lines.Skip(s_HeaderLines)
					.Select(line =>
						{
							var tokens = line.Split(s_FileDelimiter);
							if (tokens == null || tokens.Length != s_ElementsPerFileLine)
							{
								throw new ArgumentException(string.Format("Control point file data line not in correct format ({0}).", line));
							}

							// double.Parse uses the invariant culture, so values must use a
							// decimal point regardless of locale.
							return new GeoXYZDataPoint(double.Parse(tokens[0], CultureInfo.InvariantCulture), double.Parse(tokens[1], CultureInfo.InvariantCulture), double.Parse(tokens[2], CultureInfo.InvariantCulture));
						})
					.ToList();
			}
			catch (Exception ex)
			{
				// Number parsing failures get one generic message, while the wrong-token-count
				// ArgumentException keeps its text, which includes the offending line.
				errorMessage = ex is FormatException || ex is OverflowException ? "Invalid values in the control point file." : string.Format("Control point file error ({0})", ex.Message);
				return false;
			}
			
			return true;
		}

		public static bool WriteControlPointsToFile(string filePath, IList<GeoXYZDataPoint> controlPoints, out string errorMessage)
		{
			return WriteControlPointsToFile(filePath, controlPoints, false, out errorMessage);
		}

		public static bool WriteControlPointsToFile(string filePath, IList<GeoXYZDataPoint> controlPoints, bool useNames, out string errorMessage)
		{
			errorMessage = "";

			if (string.IsNullOrEmpty(filePath))
			{
				errorMessage = "No output file specified.";
				return false;
			}

			if (controlPoints == null || controlPoints.Count < 1)
			{
				errorMessage = "No control points to write to file.";
				return false;
			}

			try
			{
				var cpNumber = 1;
				using (StreamWriter file = File.CreateText(filePath))
				{
					// With names the header becomes "Name,x,y,z" and the points are labelled CP1,
					// CP2 and so on, in list order.
					if (useNames) file.Write(string.Format("Name{0}", s_FileDelimiter));
					file.WriteLine(s_FileHeaderLine);
					foreach (var pt in controlPoints)
					{
						if (useNames) file.Write(string.Format("CP{0}{1}", cpNumber++, s_FileDelimiter));
						// For example, the point (1.5, 2, -3.25) is written as
						// "1.5000,2.0000,-3.2500".
						file.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:0.0000}{1}{2:0.0000}{1}{3:0.0000}", pt.X, s_FileDelimiter, pt.Y, pt.Z));
					}
				}
			}
			catch (UnauthorizedAccessException)
			{
				errorMessage = "Cannot write Control Point File - is it open in another application? ";
				return false;
			}
			catch (Exception e)
			{
				errorMessage = "Cannot write Control Point File: " + e.Message;
				return false;
			}
			return true;
		}
	}
}
