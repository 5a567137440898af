/*
 * Runs the whole matching pipeline using paths and settings given to the constructor. It reads
 * both point sets, pairs them by constellation matching, writes the matched detections back out,
 * fits an alignment from detected to ground truth positions, and writes the result files. Process
 * is the only public entry point, and each step's false result with an error message stops the
 * chain at that step. If matching fails, Process retries once with the two inputs swapped, then
 * swaps both inputs and results back so later steps see ground truth and detections in their named
 * roles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GarviTor.DataFiles.Files;
using GarviTor.DataFiles.Files.Abstracts;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.PointMatching;
using GarviTor.Spatial.Transformations;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Tools.ConstellationMatcher.Common;

/// <summary>
/// Primary constructor parameters are copied into readonly fields, so one instance is bound to a
/// single set of inputs and outputs; expectedControlPointsCount may be null.
/// </summary>
public class ConstellationMatcherProcessor(
    string groundTruthControlPointsFile,
    string detectedControlPointsFile,
    uint minimumControlPointsCount,
    double distanceDisparityMatchThreshold,
    uint? expectedControlPointsCount,
    string transformFilePath,
    string datasetName,
    string surveyErrorFile,
    string dashboardFilePath,
    string resultsReportFilePath,
    Action<string> onProgressUpdate)
{
    private readonly string m_GroundTruthControlPointsFile = groundTruthControlPointsFile;
    private readonly string m_DetectedControlPointsFile = detectedControlPointsFile;
    private readonly uint m_MinimumControlPointsCount = minimumControlPointsCount;

    //the maximum allowed difference between (dAB and dAC) and (dXY and dXZ)
    private readonly double m_DistanceDisparityMatchThreshold = distanceDisparityMatchThreshold;
    /// <summary>
    /// Passed unchanged to ControlPointMatching; null leaves the expected count unset there.
    /// </summary>
    private readonly uint? m_ExpectedControlPointsCount = expectedControlPointsCount;
    private readonly string m_TransformFilePath = transformFilePath;
    private readonly string m_DatasetName = datasetName;
    private readonly string m_SurveyErrorFile = surveyErrorFile;
    private readonly string m_DashboardFilePath = dashboardFilePath;
    private readonly string m_ResultsReportFilePath = resultsReportFilePath;
    private readonly Action<string> m_ProgressUpdate = onProgressUpdate;

    /// <summary>
    /// Pairs the two sets by position alone, then rebuilds the pairs as full ControlPoint objects,
    /// so index i in both outputs refers to the same matched pair.
    /// </summary>
    private bool PerformConstellationMatching(
        IList<ControlPoint> groundTruthControlPoints,
        IList<ControlPoint> detectedControlPoints,
        out IList<ControlPoint> matchedGroundTruthControlPoints,
        out IList<ControlPoint> matchedDetectedControlPoints,
        out string errorMessage)
    {
        // The outputs are created before matching, so callers get empty lists rather than null
        // when matching fails.
        matchedGroundTruthControlPoints = new List<ControlPoint>();
        matchedDetectedControlPoints = new List<ControlPoint>();

        var controlPointMatching = new ControlPointMatching(
            groundTruthControlPoints.Select(x => x.Position),
            detectedControlPoints.Select(x => x.Position),
            m_MinimumControlPointsCount,
            m_DistanceDisparityMatchThreshold,
            m_ExpectedControlPointsCount);

        // Only matchSource and matchTarget are used: index lists into the ground truth and
        // detected inputs. No cancellation token is supplied, so matching always runs to
        // completion.
        if (!controlPointMatching.MatchPoints(CancellationToken.None, out _, out _, out _, out _, out var matchSource,
                out var matchTarget, out _,
                out _, out errorMessage))
        {
            return false;
        }

        // A length mismatch is only recorded here, not returned at once; the final IsNullOrEmpty
        // check turns it into a false result after the lists have been filled.
        if (matchSource.Count != matchTarget.Count)
        {
            errorMessage =
                $"Error in matching between control points: {matchSource.Count} ground truth control points have been matched to {matchTarget.Count} detected control points";
        }

        var matchPointCount = matchTarget.Count;
        for (var matchPointIndex = 0; matchPointIndex < matchPointCount; matchPointIndex++)
        {
            // The match indices are positions in the original input lists, so the inputs must not
            // be reordered between matching and this lookup.
            matchedGroundTruthControlPoints.Add(groundTruthControlPoints[matchSource[matchPointIndex]]);
            matchedDetectedControlPoints.Add(detectedControlPoints[matchTarget[matchPointIndex]]);
        }

        // Success requires that neither MatchPoints nor the count check above left an error
        // message.
        return string.IsNullOrEmpty(errorMessage);
    }

    /// <summary>
    /// Fits the alignment between two position lists that must share the same pair order. When the
    /// fit fails, the matrix stays null and both error values stay at -1.
    /// </summary>
    private bool ComputeDetectedToGroundTruthTransform(
        IList<GeoXYZDataPoint> matchedGroundTruthControlPoints,
        IList<GeoXYZDataPoint> matchedDetectedControlPoints,
        out Matrix<double> alignmentTransform,
        out double preAlignmentError, out double postAlignmentError,
        out string errorMessage)
    {
        alignmentTransform = null;
        preAlignmentError = -1;
        postAlignmentError = -1;
        errorMessage = "";

        var alignPointSets = new AlignPointSets(matchedGroundTruthControlPoints, matchedDetectedControlPoints);
        if (!alignPointSets.ComputeAlignmentTransformBetweenPointSets(ref errorMessage, true))
        {
            return false;
        }

        // Later code reads this matrix as 4 by 4, prints all sixteen entries and applies it to
        // each detected point.
        alignmentTransform = alignPointSets.TransformationMatrix;
        preAlignmentError = alignPointSets.UnalignedError;
        postAlignmentError = alignPointSets.AlignedError;

        return string.IsNullOrEmpty(errorMessage);
    }

    /// <summary>
    /// Rewrites the original detected file, keeping only the reference points that took part in the
    /// match, so each kept point retains all the data the file holds for it.
    /// </summary>
    private bool WriteMatchedPoints(
        IList<ControlPoint> matchedDetectedControlPoints,
        out string errorMessage)
    {
        // write only matched control points from detections (references but including their poses) file
        var detectedControlPointFileName = Path.GetFileName(m_DetectedControlPointsFile);
        // For example, a detected path of /data/det.gs-refs.json gives an output path of
        // /data/matched-det.gs-refs.json in the same folder.
        var detectedMatchedControlPointFileName = "matched-" + detectedControlPointFileName;
        var detectedMatchedControlPointsFile = m_DetectedControlPointsFile.Replace(detectedControlPointFileName,
            detectedMatchedControlPointFileName);

        var matchedDetectedControlPointsFile = new GsRefJsonFile(m_DetectedControlPointsFile);
        if (!matchedDetectedControlPointsFile.Read(out errorMessage))
        {
            return false;
        }

        var matchedDetectedControlPointsFileForOutput = new GsRefJsonFile(detectedMatchedControlPointsFile);
        matchedDetectedControlPointsFileForOutput.FileContents = matchedDetectedControlPointsFile.FileContents;

        // Filtering is by name, so every file entry sharing a matched name is kept, and the output
        // keeps the file's order rather than the match order.
        var matchedDetectionNames = matchedDetectedControlPoints.Select(point => point.Name).ToList();

        matchedDetectedControlPointsFileForOutput.FileContents.ReferencePoints = matchedDetectedControlPointsFileForOutput.FileContents.ReferencePoints
            .Where(point => matchedDetectionNames.Contains(point.Name)).ToList();

        // The boolean from Write is not used; success is judged only by whether it left an error
        // message.
        matchedDetectedControlPointsFileForOutput.Write(out errorMessage);
        return string.IsNullOrEmpty(errorMessage);
    }

    /// <summary>
    /// Returns false with the first failing step's message. Otherwise it writes the matched
    /// detection file and then, through OutputFileWriter, the transform, survey error, dashboard
    /// and report files.
    /// </summary>
    public bool Process(out string errorMessage)
    {
        if (!InputFileReader.Read(m_GroundTruthControlPointsFile, m_DetectedControlPointsFile, out var groundTruthControlPoints,
                out var detectedControlPoints, out errorMessage))
        {
            return false;
        }

        if (!PerformConstellationMatching(groundTruthControlPoints, detectedControlPoints,
                out var matchedGroundTruthControlPoints, out var matchedDetectedControlPoints,
                out errorMessage))
        {
            // swap the ordering (assume that ground truth and detected control points were swapped as input), and try again
            (groundTruthControlPoints, detectedControlPoints) = (detectedControlPoints, groundTruthControlPoints);
            // When this retry fails, its message replaces the first attempt's message. When it
            // succeeds, the code below swaps the inputs and the matched lists back, so
            // matchedGroundTruthControlPoints again holds points from the ground truth file.
            if (!PerformConstellationMatching(groundTruthControlPoints, detectedControlPoints,
                    out matchedGroundTruthControlPoints, out matchedDetectedControlPoints,
                    out errorMessage))
            {
                return false;
            }

            (groundTruthControlPoints, detectedControlPoints) = (detectedControlPoints, groundTruthControlPoints);
            (matchedGroundTruthControlPoints, matchedDetectedControlPoints) =
                (matchedDetectedControlPoints, matchedGroundTruthControlPoints);
        }

        // The matched detections are written before the alignment is fitted, so this file exists
        // even if the fit later fails.
        if (!WriteMatchedPoints(matchedDetectedControlPoints, out errorMessage))
        {
            return false;
        }

        // Only positions take part in the fit; names serve the file writers alone.
        if (!ComputeDetectedToGroundTruthTransform(matchedGroundTruthControlPoints.Select(x => x.Position).ToList(),
                matchedDetectedControlPoints.Select(x => x.Position).ToList(),
                out var alignmentTransformation, out var preAlignmentError, out var postAlignmentError,
                out errorMessage))
        {
            return false;
        }

        if (!OutputFileWriter.Write(
                m_TransformFilePath,
                m_DatasetName,
                matchedGroundTruthControlPoints,
                matchedDetectedControlPoints,
                m_SurveyErrorFile,
                m_DashboardFilePath,
                m_GroundTruthControlPointsFile,
                m_ResultsReportFilePath,
                matchedGroundTruthControlPoints.Count,
                alignmentTransformation,
                preAlignmentError,
                postAlignmentError,
                out errorMessage))
        {
            return false;
        }

        return string.IsNullOrEmpty(errorMessage);
    }
}
