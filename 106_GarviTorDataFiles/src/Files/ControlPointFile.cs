/*
 * Reads and writes text control point files. Each file has an optional header line, then one point
 * per line with name, X, Y, Z and an optional units column, separated by commas or whitespace.
 * Reading converts coordinates to metres and can apply a transformation matrix to each point as it
 * is parsed. Writing outputs the stored header and the points with no units column.
 * ReadTransformWriteDataFile runs a read with a matrix, switches FilePath to the output path and
 * writes. ControlPointFileContents holds the parsed header and points.
 */
using GarviTor.DataFiles.Files.Abstracts;
using GarviTor.General.FileHandling;
using GarviTor.Spatial.DataStructures;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace GarviTor.DataFiles.Files
{
  public class ControlPointFile : TransformableDataFile
  {
    /// <summary>
    /// Metric and Metres both scale by 1, so a line without a units column keeps its values as
    /// read.
    /// </summary>
    private enum Units { Metric = 0, Metres, Feet, USFeet }

    private static readonly int s_HeaderLines = 1;
    private static readonly int s_NameColumn = 0;
    private static readonly int s_XColumn = 1;
    private static readonly int s_YColumn = 2;
    private static readonly int s_ZColumn = 3;
    private static readonly int s_UnitsColumn = 4;

    /// <summary>
    /// A line must have name, X, Y and Z (4 fields) and may add units (5); any other count throws.
    /// </summary>
    private static readonly int s_MinimumElementsPerFileLine = s_ZColumn + 1;
    private static readonly int s_MaximumElementsPerFileLine = s_UnitsColumn + 1;
    /// <summary>
    /// Multipliers to metres: 100 in Feet becomes 30.48, and 100 in USFeet becomes 30.4800609601.
    /// </summary>
    private static readonly ReadOnlyDictionary<Units, double> s_ScalingFactors = new ReadOnlyDictionary<Units, double>(
      new Dictionary<Units, double>
      {
          {Units.Metric, 1.0},
          {Units.Metres, 1.0},
          {Units.Feet, 0.3048},
          {Units.USFeet, 0.304800609601}
      });

    public ControlPointFileContents FileContents { get; set; }

    public override string FileID => "control point";

    public ControlPointFile(string filePath) : base(filePath) { }

    public static bool HasMatchingFileExtension(string filePath) => HasMatchingFileExtension(filePath, FileTypeUtilities.GsStaticFileExtension);

    /// <summary>
    /// Returns a comma delimiter when the line contains any comma, and null otherwise. string.Split
    /// with a null separator splits on whitespace, so space- or tab-separated files also parse.
    /// </summary>
    private char[] GetDelimiter(string headerLine)
    {
      char[] delimiter = null;

      if (headerLine.Contains(','))
      {
        delimiter = new char[] { ',' };
      }

      return delimiter;
    }

    private ControlPoint ReadControlPoint(string line, char[] delimiter, Matrix<double> transformationMatrix = null)
    {
      string[] elements = line.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
      if (elements == null || elements.Length < s_MinimumElementsPerFileLine || elements.Length > s_MaximumElementsPerFileLine)
      {
        throw new ArgumentException(string.Format("Control point file data line not in correct format ({0}).", line));
      }

      // Enum.TryParse ignores case here, so "feet" and "USFEET" are both accepted; an unknown word
      // throws ArgumentException.
      Units units = Units.Metric;
      if (elements.Length > s_UnitsColumn && !Enum.TryParse(elements[s_UnitsColumn], true, out units))
      {
        throw new ArgumentException(string.Format("Control point file contains invalid units value ({0}).", line));
      }

      ControlPoint t = new ControlPoint(elements[s_NameColumn],
              double.Parse(elements[s_XColumn]) * s_ScalingFactors[units],
              double.Parse(elements[s_YColumn]) * s_ScalingFactors[units],
              double.Parse(elements[s_ZColumn]) * s_ScalingFactors[units]);

      // The matrix is applied after unit scaling, so it works on values in metres.
      if (transformationMatrix == null)
      {
        return t;
      }
      else
      {
        return transformationMatrix * t;
      }
    }

    private bool ReadDataFile(Matrix<double> transformationMatrix, out string errorMessage)
    {
      errorMessage = "";
      string columnHeadings = "";
      List<ControlPoint> controlPoints = new List<ControlPoint>();
      List<string> lines = new List<string>();

      try
      {
        // Blank lines are dropped before the header test. If reading throws, lines stays empty and
        // the next check returns false.
        lines = File.ReadLines(FilePath).Where(x => !string.IsNullOrEmpty(x)).ToList();
      }
      catch (Exception e)
      {
        errorMessage = "Exception thrown while reading from " + FilePath + ": " + e.Message;
      }

      if (lines == null || lines.Count() == 0)
      {
        errorMessage = "No contents in control point file.";
        return false;
      }
      try
      {
        string firstLine = lines.First();
        char[] delimiter = GetDelimiter(firstLine);
        List<string> firstLineItems = firstLine.Split(delimiter).ToList();
        List<string> columnDataLines;
        // The first line is taken as a header when it starts with '#' or none of fields 1 to 3
        // parses as a number. "Name,x,y,z" is a header; "CP1,10.5,20.1,3.0" is data and is kept. A
        // first line without '#' and with fewer than 4 fields throws here and is reported as a
        // control point file error.
        if (firstLine[0] == '#' || (
          !double.TryParse(firstLineItems[1], out _) &&
          !double.TryParse(firstLineItems[2], out _) &&
          !double.TryParse(firstLineItems[3], out _)))
        {
          columnHeadings = firstLine;
          columnDataLines = lines.Skip(s_HeaderLines).ToList();
        }
        else
        {
          columnDataLines = lines.ToList();
        }
        if (columnDataLines == null || columnDataLines.Count() == 0)
        {
          errorMessage = "No points in control point file.";
          return false;
        }
        // One bad line stops the whole read; FormatException or OverflowException from
        // double.Parse becomes the invalid-values message.
        foreach (string line in columnDataLines)
        {
          controlPoints.Add(ReadControlPoint(line, delimiter, transformationMatrix));
        }
      }
      catch (Exception e)
      {
        //if we errored because we tried to parseDouble then the file is invalid, so say that
        if (e is FormatException || e is OverflowException)
        {
          errorMessage = "Invalid values in the control point file.";
        }
        else
        {
          errorMessage = string.Format("Control point file error ({0})", e.Message);
        }
        return false;
      }

      FileContents = new ControlPointFileContents(columnHeadings, controlPoints);
      // True only when no message was set and the contents were built.
      return string.IsNullOrEmpty(errorMessage) ? FileContents != null : false;
    }

    protected override bool ReadDataFile(out string errorMessage)
    {
      return ReadDataFile(null, out errorMessage);
    }

    /// <summary>
    /// Writes the header if any, then one line per point with name, x, y and z separated by commas
    /// when the header holds a comma and by spaces otherwise, always in metres and with no units column.
    /// </summary>
    protected override bool WriteDataFile(out string errorMessage)
    {
      errorMessage = "";
      if (this.FileContents == null)
      {
        errorMessage = "There are no contents to write to the " + this.FileID + " file " + FilePath + ".";
        return false;
      }
      try
      {
        // Creates any missing folder and an empty file first, so a bad path is reported as a
        // create error before any writing.
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.CreateText(FilePath).Close();
      }
      catch (Exception e)
      {
        errorMessage = "Exception thrown while creating " + this.FileID + " file " + FilePath + ": " + e.Message;
        return false;
      }
      try
      {
        using (StreamWriter sw = new StreamWriter(FilePath))
        {
          string separator = " ";
          if (!string.IsNullOrEmpty(FileContents.ColumnHeadings))
          {
            sw.WriteLine(FileContents.ColumnHeadings);
            if (GetDelimiter(FileContents.ColumnHeadings) != null)
            {
              separator = ",";
            }
          }
          foreach (ControlPoint point in FileContents.ControlPoints)
          {
            sw.WriteLine($"{ point.Name}{separator}{point.Position.X}{separator}{point.Position.Y}{separator}{point.Position.Z}");
          }
        }
      }
      catch (Exception e)
      {
        errorMessage = "Exception thrown while writing " + this.FileID + " file " + FilePath + ": " + e.Message;
        return false;
      }
      return string.IsNullOrEmpty(errorMessage);
    }

    protected override bool ReadTransformWriteDataFile(string pathToWriteTo, Matrix<double> transformationMatrix, out string errorMessage)
    {
      if (!ReadDataFile(transformationMatrix, out errorMessage))
      {
        return false;
      }

      // FilePath is switched before the write, so afterwards this object refers to the output
      // file.
      FilePath = pathToWriteTo;
      return WriteDataFile(out errorMessage);
    }
  }

  public class ControlPointFileContents
  {
    public static string DefaultColumnHeadings { get; } = "#Name x y z";
    public string ColumnHeadings { get; private set; }
    public List<ControlPoint> ControlPoints { get; private set; }

    public ControlPointFileContents(string columnHeadings, List<ControlPoint> controlPoints)
    {
      this.ColumnHeadings = columnHeadings;
      this.ControlPoints = controlPoints;
    }
  }
}
