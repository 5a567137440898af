/*
 * Holds per-control-point survey errors and reads or writes them as a tab-separated text file with
 * one header line. Points come from a file through ReadSurveyErrorFile, or from paired ground
 * truth and detected control points in the second constructor. WriteSurveyErrorFile writes
 * whatever SurveyErrorPoints holds. The column index fields are set on each read from the
 * timestamped flag. An optional trailing Average row carries the mean error norm, and a read stops
 * when it reaches that row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Utilities.FileHandling;

namespace GarviTor.DataFiles.Files
{
	/// <summary>
	/// Immutable once built; values read from a file are taken as written, so ErrorNorm is not
	/// recomputed from Error.
	/// </summary>
	public struct SurveyErrorPoint
	{
		public string Name { get;  }
		public double Time { get;  }
		public GeoXYZDataPoint Target { get; }
		public GeoXYZDataPoint Actual { get;  }
		public double ErrorNorm { get;  }
		public GeoXYZDataPoint Error { get;  }
		
		public SurveyErrorPoint(string name, double time, GeoXYZDataPoint target, GeoXYZDataPoint actual, double errorNorm, GeoXYZDataPoint error)
		{
			Name = name;
			Time = time;
			Target = target;
			Actual = actual;
			ErrorNorm = errorNorm;
			Error = error;
		}
	}

	public class SurveyErrorFile
	{
		private const char s_Delimiter = '\t';
		private const int s_HeaderLines = 1;

		/// <summary>
		/// Column positions for the layout of the last file read; they are set at the start of
		/// ReadSurveyErrorFile, not in the constructors.
		/// </summary>
		private int m_NameColumn;
		private int m_TimeColumn;
		private int m_TargetXColumn;
		private int m_TargetYColumn;
		private int m_TargetZColumn;
		private int m_ActualXColumn;
		private int m_ActualYColumn;
		private int m_ActualZColumn;
		private int m_ErrorNormColumn;
		private int m_ErrorXColumn;
		private int m_ErrorYColumn;
		private int m_ErrorZColumn;
		/// <summary>
		/// Exact field count a data line must have: 12 with the time column, 11 without.
		/// </summary>
		private int m_ElementsPerLine;

		private readonly string m_FilePath;
		/// <summary>
		/// Null after the path-only constructor until a read starts; a read that stops on a bad
		/// line keeps the points added before it.
		/// </summary>
		public List<SurveyErrorPoint> SurveyErrorPoints { get; private set; }

		public SurveyErrorFile(string filePath)
		{
			m_FilePath = filePath;
		}

		/// <summary>
		/// Pairs points by index, so groundTruthControlPoints must have at least as many entries as
		/// detectedControlPoints. Each name comes from the ground truth side, and Time is always
		/// 0.0.
		/// </summary>
		public SurveyErrorFile(string filePath, IList<ControlPoint> groundTruthControlPoints, IList<ControlPoint> detectedControlPoints)
		{
			m_FilePath = filePath;

			SurveyErrorPoints = new List<SurveyErrorPoint>();

			for (int i = 0; i < detectedControlPoints.Count; i++)
			{
				double errorNorm = (groundTruthControlPoints[i].Position - detectedControlPoints[i].Position).Norm();
				// The error holds absolute per-axis differences: target (1,2,3) and detected
				// (1,5,7) give (0,3,4). ErrorNorm comes from Norm() of the signed difference.
				GeoXYZDataPoint error = new GeoXYZDataPoint(Math.Abs(groundTruthControlPoints[i].Position.X - detectedControlPoints[i].Position.X), Math.Abs(groundTruthControlPoints[i].Position.Y - detectedControlPoints[i].Position.Y), Math.Abs(groundTruthControlPoints[i].Position.Z - detectedControlPoints[i].Position.Z));
				SurveyErrorPoints.Add(new SurveyErrorPoint(groundTruthControlPoints[i].Name, 0.0, groundTruthControlPoints[i].Position, detectedControlPoints[i].Position, errorNorm, error));
			}
		}

		public bool ReadSurveyErrorFile(out string errorMessage, bool timestampedSurveyErrorPoints = true)
		{
			// Make sure all paths and read/write-able
			if (!FileUtilities.ValidateFileForReading(m_FilePath, "survey error", out errorMessage))
			{
				return false;
			}

			// Make we actually have some data to read
			IEnumerable<string> lines = File.ReadLines(m_FilePath).Where(x => !string.IsNullOrEmpty(x));
			// Blank lines are dropped first, so two non-blank lines are needed: the header and one
			// data line. The query is lazy and is enumerated again by Count, First and Skip.
			if (lines == null || lines.Count() < 2)
			{
				errorMessage = "No points in survey error file.";
				return false;
			}

			try
			{
				// Timestamped files put the time in column 1 and shift every later column right by
				// one; without it the time column is -1 and is never read.
				if (timestampedSurveyErrorPoints)
				{
					m_NameColumn			= 0;
					m_TimeColumn			= 1;
					m_TargetXColumn			= 2;
					m_TargetYColumn			= 3;
					m_TargetZColumn			= 4;
					m_ActualXColumn			= 5;
					m_ActualYColumn			= 6;
					m_ActualZColumn			= 7;
					m_ErrorNormColumn		= 8;
					m_ErrorXColumn			= 9;
					m_ErrorYColumn			= 10;
					m_ErrorZColumn			= 11;
					m_ElementsPerLine = 12;
				}
				else
				{
					m_TimeColumn = -1;
					m_NameColumn			= 0;
					m_TargetXColumn			= 1;
					m_TargetYColumn			= 2;
					m_TargetZColumn			= 3;
					m_ActualXColumn			= 4;
					m_ActualYColumn			= 5;
					m_ActualZColumn			= 6;
					m_ErrorNormColumn		= 7;
					m_ErrorXColumn			= 8;
					m_ErrorYColumn			= 9;
					m_ErrorZColumn			= 10;
					m_ElementsPerLine		= 11;
				}

				// Remove the header
				string header = lines.First();
				List<string> dataLines = lines.Skip(s_HeaderLines).ToList();

				SurveyErrorPoints = new List<SurveyErrorPoint>(dataLines.Count);

				foreach (string line in dataLines)
				{
					// Break into the separate values
					string[] vals = line.Split(s_Delimiter);

					// Make sure the line has the correct number of elements
					if (vals == null || vals.Length != m_ElementsPerLine)
					{
						errorMessage = string.Format("Survey error file data line not in correct format ({0}).", line);
						return false;
					}

					// Checked after the field count, so an Average row needs the full column
					// count; the writer pads it with empty fields, so it passes. Every line after
					// it is ignored.
					if (vals[0] == "Average")
					{
						break;
					}

					SurveyErrorPoints.Add(new SurveyErrorPoint(vals[m_NameColumn], timestampedSurveyErrorPoints ? double.Parse(vals[m_TimeColumn]) : 0.0,
														new GeoXYZDataPoint(
															double.Parse(vals[m_TargetXColumn]),
															double.Parse(vals[m_TargetYColumn]),
															double.Parse(vals[m_TargetZColumn])),
														new GeoXYZDataPoint(
															double.Parse(vals[m_ActualXColumn]),
															double.Parse(vals[m_ActualYColumn]),
															double.Parse(vals[m_ActualZColumn])),
														double.Parse(vals[m_ErrorNormColumn]),
														new GeoXYZDataPoint(
															double.Parse(vals[m_ErrorXColumn]),
															double.Parse(vals[m_ErrorYColumn]),
															double.Parse(vals[m_ErrorZColumn]))));
				}
			}
			catch (Exception e)
			{
				// Parse problems get one generic message; any other exception, such as an I/O
				// failure while enumerating lines, passes its own message through.
				if (e is FormatException || e is OverflowException)
				{
					errorMessage = "Invalid values in the survey Error file.";
				}
				else
				{
					errorMessage = string.Format("Survey Error file read error ({0})", e.Message);
				}
				return false;
			}

			return true;
		}

		public bool WriteSurveyErrorFile(out string errorMessage, bool timestampedSurveyErrorPoints = true, bool computingAverageErrorNorm = false)
		{
			// Make sure all paths and read/write-able
			if (!FileUtilities.ValidateFileForWriting(m_FilePath, "survey error", out errorMessage))
			{
				return false;
			}

			// Make sure we have some data to write out
			if (SurveyErrorPoints == null || SurveyErrorPoints.Count == 0)
			{
				errorMessage = "Cannot write survey error file: no survey error points to write.";
				return false;
			}

			try
			{
				// The full path gives a bare file name the working folder as its directory.
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(m_FilePath)));

				const string format = "f3";
				// Placeholders {1} and {2} sit together with no tab between them. When
				// timestamped, {1} supplies the time value plus its own trailing tab, and
				// otherwise nothing, so each line has 12 or 11 fields, matching the read layout.
				const string fileFormat = "{0}\t{1}{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}";

				using (var writer = File.CreateText(m_FilePath))
				{
					writer.WriteLine(string.Format(fileFormat, "%name", timestampedSurveyErrorPoints ? string.Format("traj time{0}", s_Delimiter) : "", "target x", "target y", "target z", "actual x", "actual y", "actual z", "error norm", "error x", "error y", "error z"));

					double averageErrorNorm = 0.0;

					foreach (SurveyErrorPoint surveyErrorPoint in SurveyErrorPoints)
					{
						writer.WriteLine(string.Format(fileFormat,
														surveyErrorPoint.Name,
														timestampedSurveyErrorPoints ? string.Format("{0}{1}", surveyErrorPoint.Time.ToString(format), s_Delimiter) : "",
														surveyErrorPoint.Target.X.ToString(format),
														surveyErrorPoint.Target.Y.ToString(format),
														surveyErrorPoint.Target.Z.ToString(format),
														surveyErrorPoint.Actual.X.ToString(format),
														surveyErrorPoint.Actual.Y.ToString(format),
														surveyErrorPoint.Actual.Z.ToString(format),
														surveyErrorPoint.ErrorNorm.ToString(format),
														surveyErrorPoint.Error.X.ToString(format),
														surveyErrorPoint.Error.Y.ToString(format),
														surveyErrorPoint.Error.Z.ToString(format)));

						averageErrorNorm += surveyErrorPoint.ErrorNorm;
					}

					// Computed on every write but only written when computingAverageErrorNorm is
					// set; norms 1.0 and 2.0 give 1.500.
					averageErrorNorm /= SurveyErrorPoints.Count;

					if (computingAverageErrorNorm)
					{
						// All columns are empty except the error norm, with an empty time field in
						// timestamped mode.
						writer.WriteLine(string.Format(fileFormat,
														"Average",
														timestampedSurveyErrorPoints ? string.Format("{0}", s_Delimiter) : "",
														"",
														"",
														"",
														"",
														"",
														"",
														averageErrorNorm.ToString(format),
														"",
														"",
														""));
					}
				}
			}
			catch (Exception e)
			{
				errorMessage = "Error while writing survey error file: " + e.Message;
				return false;
			}

			return string.IsNullOrEmpty(errorMessage);
		}
	}
}
