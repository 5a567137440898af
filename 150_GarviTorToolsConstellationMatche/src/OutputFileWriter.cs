/*
 * Writes the four outputs of a finished match in a fixed order: the transform, per-point survey
 * errors, a dashboard file and a plain text results report. A failing writer stops the chain and
 * returns its message, so files written before it stay on disk. Survey errors compare each ground
 * truth point with its detected partner after the alignment transform has moved that partner.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.DataFiles.Files;
using GarviTor.Spatial.DataStructures;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Tools.ConstellationMatcher.Common;

internal class OutputFileWriter
{
    /// <summary>
    /// Builds the report as lines in memory and writes them in one pass; any exception, including
    /// one from a matrix smaller than 4 by 4, becomes a false result with a message.
    /// </summary>
    private static bool WriteResultsFile(
        string resultsReportFilePath,
        int controlPointCount,
        Matrix<double> alignmentTransformation,
        double preAlignmentError, double postAlignmentError,
        out string errorMessage)
    {
        try
        {
            // The full path gives a bare file name the working folder as its directory.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(resultsReportFilePath)));
            // Matrix entries use five decimals and errors use three, formatted with the current
            // culture's number format.
            var transformPrecision = "f5";
            var errorPrecision = "f3";

            var resultReportContents = new List<string>();
            resultReportContents.Add($"Total number of control points in final match: {controlPointCount}");
            resultReportContents.Add("");
            resultReportContents.Add("Alignment transform:");
            resultReportContents.Add("");
            resultReportContents.Add(
                $"    [{alignmentTransformation[0, 0].ToString(transformPrecision)}, {alignmentTransformation[0, 1].ToString(transformPrecision)}, {alignmentTransformation[0, 2].ToString(transformPrecision)}, {alignmentTransformation[0, 3].ToString(transformPrecision)}]");
            resultReportContents.Add(
                $"    [{alignmentTransformation[1, 0].ToString(transformPrecision)}, {alignmentTransformation[1, 1].ToString(transformPrecision)}, {alignmentTransformation[1, 2].ToString(transformPrecision)}, {alignmentTransformation[1, 3].ToString(transformPrecision)}]");
            resultReportContents.Add(
                $"    [{alignmentTransformation[2, 0].ToString(transformPrecision)}, {alignmentTransformation[2, 1].ToString(transformPrecision)}, {alignmentTransformation[2, 2].ToString(transformPrecision)}, {alignmentTransformation[2, 3].ToString(transformPrecision)}]");
            resultReportContents.Add(
                $"    [{alignmentTransformation[3, 0].ToString(transformPrecision)}, {alignmentTransformation[3, 1].ToString(transformPrecision)}, {alignmentTransformation[3, 2].ToString(transformPrecision)}, {alignmentTransformation[3, 3].ToString(transformPrecision)}]");
            resultReportContents.Add("");
            resultReportContents.Add("Average point mismatch (cm):");
            // Errors are scaled by 100 to match the centimetre label; for example, 0.0125 becomes
            // 1.250.
            resultReportContents.Add("  Before alignment: " + (preAlignmentError * 100).ToString(errorPrecision));
            resultReportContents.Add("  After alignment: " + (postAlignmentError * 100).ToString(errorPrecision));

            using StreamWriter sw = File.CreateText(resultsReportFilePath);
            foreach (var line in resultReportContents)
            {
                sw.WriteLine(line);
            }
        }
        catch (Exception ex)
        {
            errorMessage = $"Error while writing results report: {ex.Message}";
            return false;
        }

        errorMessage = "";
        return true;
    }

    /// <summary>
    /// The two matched lists must be in the same pair order, because the survey error file pairs
    /// them by position in the list.
    /// </summary>
    public static bool Write(string transformFilePath,
        string datasetName,
        IList<ControlPoint> matchedGroundTruthControlPoints, IList<ControlPoint> matchedDetectedControlPoints,
        string surveyErrorFilePath,
        string dashboardFilePath, string groundTruthControlPointsFilePath,
        string resultsReportFilePath,
        int controlPointCount,
        Matrix<double> alignmentTransformation, double preAlignmentError, double postAlignmentError,
        out string errorMessage)
    {
        // write the transform file
        var transformFile = new TransformFile(transformFilePath, datasetName, alignmentTransformation);
        if (!transformFile.Write(out errorMessage))
        {
            return false;
        }

        // write the survey error file
        var surveyErrorOutputFile = new SurveyErrorFile(surveyErrorFilePath, matchedGroundTruthControlPoints,
            matchedDetectedControlPoints.Select(x => alignmentTransformation * x).ToList());
        if (!surveyErrorOutputFile.WriteSurveyErrorFile(out errorMessage, false))
        {
            return false;
        }

        // write the dashboard file
        if (!AdjustToControlDashboard.WriteDashboardFile(dashboardFilePath, datasetName,
                groundTruthControlPointsFilePath, "rigid",
                surveyErrorOutputFile.SurveyErrorPoints, out errorMessage))
        {
            return false;
        }

        // write results file
        if (!WriteResultsFile(resultsReportFilePath, controlPointCount, alignmentTransformation, preAlignmentError,
                postAlignmentError, out errorMessage))
        {
            return false;
        }

        // The message is reset because the last writer's output value is not relied on once every
        // step has succeeded.
        errorMessage = "";
        return true;
    }
}
