/*
 * Writes a survey text file of named control point targets with their times. Inputs are checked
 * before anything is written: the path, each of the three lists for null or empty, and that all
 * three lists have the same count. The file starts with fixed header and setting lines, followed
 * by one line per control point.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.Spatial;
using GarviTor.Utilities.Collections;
using GarviTor.Utilities.FileHandling;

namespace GarviTor.DataFiles.Files
{
	public static class SurveyFile
	{
		private const string s_TargetFormat = "0.000";
		private const string s_PositionFormat = "0.000000";
		private const string s_TimeFormat = "0.000000";

		public static bool WriteSurveyFile(string surveyFilepath, IList<string> controlPointNames, IList<GeoXYZDataPoint> controlPointLocations, IList<double> timesOfControlPoints, GeoXYZDataPoint positionOffset, out string errorMessage)
		{
			errorMessage = "";

			// Make sure all the paths are valid
			if (!FileUtilities.ValidateFilePath(surveyFilepath, "survey", ref errorMessage))
			{
				return false;
			}

			// Make sure we have the information we need to write the file
			if (CollectionUtilities.IsNullOrEmpty(controlPointNames))
			{
				errorMessage = "No control point names to write to the survey file.";
				return false;
			}

			if (CollectionUtilities.IsNullOrEmpty(controlPointLocations))
			{
				errorMessage = "No control points to write to the survey file.";
				return false;
			}

			if (CollectionUtilities.IsNullOrEmpty(timesOfControlPoints))
			{
				errorMessage = "No control point times to write to the survey file.";
				return false;
			}

			// Together with the next check, this makes all three lists equal in count, since the
			// loop below indexes each of them by the same i.
			if (controlPointNames.Count != controlPointLocations.Count)
			{
				errorMessage = "Number of control point locations does not match number of names for survey file.";
				return false;
			}

			if (controlPointLocations.Count != timesOfControlPoints.Count)
			{
				errorMessage = "Number of control point locations does not match number of times for survey file.";
				return false;
			}

			// Make sure the directory exists
			Directory.CreateDirectory(Path.GetDirectoryName(surveyFilepath));

			// Write out the survey file
			using (StreamWriter writer = File.CreateText(surveyFilepath))
			{
				writer.WriteLine("#");
				writer.WriteLine("#");
				writer.WriteLine("radius: 0.1");
				writer.WriteLine("maxRadius: 10");
				writer.WriteLine("timeWindow: 0");
				writer.WriteLine("weight: 1");
				writer.WriteLine("dimensions: 6");

				for (int i = 0; i < controlPointLocations.Count(); i++)
				{
					// Targets use three decimals; name CP1 at (1, 2, 3.5) with time 12.5 and no
					// offset gives "name: CP1\ttarget: 1.000,2.000,3.500\ttime: 12.500000".
					writer.Write("name: {0}\ttarget: {1:0.000},{2:0.000},{3:0.000}", controlPointNames[i], controlPointLocations[i].X, controlPointLocations[i].Y, controlPointLocations[i].Z);
					// The same positionOffset is written on every line with six decimals; a null
					// offset drops the position field entirely.
					if (positionOffset != null)
					{
						writer.Write("\tposition: {0:0.000000},{1:0.000000},{2:0.000000}", positionOffset.X, positionOffset.Y, positionOffset.Z);
					}

					writer.WriteLine("\ttime: {0:0.000000}", timesOfControlPoints[i]);
				}
			}

			return true;
		}
	}
}
