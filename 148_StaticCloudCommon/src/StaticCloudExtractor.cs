/*
 * Finds time periods where the scanner counts as static and splits the input point cloud into one
 * file per period, plus an optional file for the remaining points. ExtractClouds first checks the
 * LAS input. GetStaticScanPeriods then fills m_Periods, either from trajectory velocity alone or
 * from user-event timestamps in a diagnostics file, optionally limited to velocity-detected
 * statics. Each period becomes a (file name, start time, end time) spec, and all specs go to
 * ReadSplitAndWrite in a single call. Every ExtractClouds call overwrites m_Periods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.DataFiles.Files;
using GarviTor.General.Extensions;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial.LASZ;
using GarviTor.Utilities.Collections;

namespace StaticCloud.Common;

/// <summary>
/// Within this class the progress callback is only invoked through ?., so a null callback is
/// tolerated here.
/// </summary>
public class StaticCloudExtractor(ProcessingParameters processingParameters, Action<string> onProgressUpdate)
{
    private readonly ProcessingParameters m_ProcessingParameters = processingParameters;

    private readonly Action<string> m_ProgressUpdate = onProgressUpdate;

    private IList<StaticPeriod> m_Periods;

    /// <summary>
    /// Smoothing count passed to FindStatics in both velocity-based paths.
    /// </summary>
    private const uint s_VelocitySmoothingCount = 200;

    public bool ExtractClouds(out string errorMessage)
    {
        if (!LASZFileReadWrite.IsValidLasFile(m_ProcessingParameters.PointCloudFileIn, out errorMessage))
        {
            return false;
        }

        if (!GetStaticScanPeriods(out m_Periods, out errorMessage))
        {
            return false;
        }

        var extractMobilePointCloud = !string.IsNullOrEmpty(m_ProcessingParameters.MobilePointCloudFileOut);

        // When there are no periods but a mobile output is requested, execution continues with an
        // empty spec list so the mobile file can still be written.
        if (m_Periods.IsNullOrEmpty())
        {
            m_ProgressUpdate?.Invoke("No static points identified...");

            // If there is no static points, and we aren't extracting a mobile cloud, we don't have to do anything else
            if (!extractMobilePointCloud)
            {
                return true;
            }
        }
        else
        {
            m_ProgressUpdate?.Invoke($"{m_Periods.Count} static points identified...");
        }

        m_ProgressUpdate?.Invoke($"Extracting static{(extractMobilePointCloud ? " and mobile " : " ")}clouds...");

        List<Tuple<string, double, double>> staticCloudSpecs = [];
        for (var i = 0; i < m_Periods.Count; i++)
        {
            // Names are 1-based: with three periods, the suffixes _1, _2 and _3 are appended to
            // the base file name.
            staticCloudSpecs.Add(Tuple.Create(m_ProcessingParameters.StaticPointCloudFileOutBase.AppendToFileName($"_{i + 1}"), m_Periods[i].StartTime, m_Periods[i].EndTime));
        }

        // errorMessage is passed by ref, so ReadSplitAndWrite receives the value already set and
        // may replace it.
        return LASZFileReadWrite.ReadSplitAndWrite(m_ProcessingParameters.PointCloudFileIn, staticCloudSpecs, m_ProcessingParameters.MobilePointCloudFileOut, ref errorMessage, m_ProgressUpdate);
    }

    /// <summary>
    /// Returns false with errorMessage set on any read or detection failure. Early failures in the
    /// diagnostics branch leave periods null.
    /// </summary>
    private bool GetStaticScanPeriods(out IList<StaticPeriod> periods, out string errorMessage)
    {
        RevoTrajectoryPoint[] trajectoryPoints = null;
        periods = null;
        
        // Without a diagnostics file, periods come straight from velocity detection using the
        // configured threshold, minimum duration and start/end inclusion flags.
        if (string.IsNullOrEmpty(m_ProcessingParameters.DiagnosticsFileIn))
        {
            if (!TrajectoryMaths.FindStatics(m_ProcessingParameters.TrajectoryFileIn, s_VelocitySmoothingCount, m_ProcessingParameters.VelocityThreshold, m_ProcessingParameters.MinimumStaticDurationS, m_ProcessingParameters.IncludeAtStart, m_ProcessingParameters.IncludeAtEnd, out _, out _, out periods, out errorMessage))
            {
                return false;
            }
        }
        else
        {
            var diagnostics = new DiagnosticsFile(m_ProcessingParameters.DiagnosticsFileIn);
            
            if (!diagnostics.Read(out errorMessage))
            {
                return false;
            }
            List<double> userEventsList = null;
            if (!diagnostics.GetUserEventTimestamps(out userEventsList, out errorMessage))
            {
                return false;
            }
            // An empty event list is an error here, whereas the velocity-only path can succeed
            // with no periods.
            if (userEventsList.Count == 0)
            {
                errorMessage = "The provided diagnostics file contains no user events.";
                return false;
            }

            // Trajectory points are loaded so that window times can be turned into point indices
            // by searching on timestamp.
            if (!RevoTrajectoryPoint.CreateFromFile(m_ProcessingParameters.TrajectoryFileIn, out trajectoryPoints, out errorMessage))
            {
                return false;
            }
            
            periods = new List<StaticPeriod>();
            // In stationary mode, each user event yields at most one period: the first detected
            // static period that contains it, trimmed to the event window. Events outside every
            // static period are dropped, and duplicate events give duplicate periods.
            if (m_ProcessingParameters.RequireStationaryScanner)
            {
                if (!TrajectoryMaths.FindStatics(m_ProcessingParameters.TrajectoryFileIn, s_VelocitySmoothingCount, m_ProcessingParameters.VelocityThreshold, m_ProcessingParameters.MinimumStaticDurationS, m_ProcessingParameters.IncludeAtStart, m_ProcessingParameters.IncludeAtEnd, out _, out _, out var tempPeriods, out errorMessage))
                {
                    return false;
                }

                foreach (var userTimeStamp in userEventsList)
                {
                    foreach (var tempPeriod in tempPeriods)
                    {
                        if (tempPeriod.StartTime <= userTimeStamp && userTimeStamp <= tempPeriod.EndTime)
                        {
                            var startTime = tempPeriod.StartTime;
                            var startIndex = tempPeriod.StartIndex;
                            // Only bounds lying beyond the window are moved. Example: a static
                            // period from 10 to 40 s, an event at 20 s, 1 s before and 13 s after
                            // gives a period from 19 to 33 s. A static period shorter than the
                            // window keeps its own bound and index.
                            if (tempPeriod.StartTime < userTimeStamp - m_ProcessingParameters.WindowExtentBeforeUserEvent)
                            {
                                startTime = userTimeStamp - m_ProcessingParameters.WindowExtentBeforeUserEvent;
                                startIndex = Array.FindIndex(trajectoryPoints, y => y.TimeStamp >= startTime);
                            }
                            var endTime = tempPeriod.EndTime;
                            var endIndex = tempPeriod.EndIndex;
                            if (tempPeriod.EndTime > userTimeStamp + m_ProcessingParameters.WindowExtentAfterUserEvent)
                            {
                                endTime = userTimeStamp + m_ProcessingParameters.WindowExtentAfterUserEvent;
                                // The last point at or before endTime is the one just before the
                                // first point later than endTime.
                                var pointsIndex = Array.FindIndex(trajectoryPoints, y => y.TimeStamp > endTime) - 1;
                                endIndex = pointsIndex != -1 ? pointsIndex : trajectoryPoints.Length - 1;
                            }

                            periods.Add(new StaticPeriod(startTime, endTime, startIndex, endIndex));
                            break;
                        }
                    }
                }
            }
            else
            {
                // In non-stationary mode there is one period per user event. Its window is clamped
                // to the trajectory's time span and then widened to at least
                // ProcessingParameters.MinimumStaticDuration (1 s), not the configured
                // MinimumStaticDurationS.
                periods = userEventsList.Select(x =>
                {
                    var startTime = Math.Max(x - m_ProcessingParameters.WindowExtentBeforeUserEvent, trajectoryPoints[0].TimeStamp);
                    var endTime = Math.Min(x + m_ProcessingParameters.WindowExtentAfterUserEvent, trajectoryPoints[trajectoryPoints.Length - 1].TimeStamp);
                    var shortfall = Math.Max(ProcessingParameters.MinimumStaticDuration - (endTime - startTime), 0);
                    if (shortfall > 0)
                    {
                        // The shortfall is split evenly, and each side is capped by the room left
                        // before the trajectory's first or last timestamp. Example: a trajectory
                        // from 0 to 100 s, an event at 99.8 s and zero extents give a shortfall of
                        // 1, start 0.5 and end 0.2. The remainder of 0.3 goes to the larger share,
                        // so the period runs from 99.0 to 100.0 s.
                        var startShortFall = Math.Min(shortfall / 2.0, startTime - trajectoryPoints[0].TimeStamp);
                        var endShortFall = Math.Min(shortfall / 2.0, trajectoryPoints[trajectoryPoints.Length - 1].TimeStamp - endTime);
                        var remainder = Math.Max(shortfall - (endShortFall + startShortFall), 0);
                        if (remainder > 0)
                        {
                            if (startShortFall > endShortFall)
                            {
                                startShortFall += remainder;
                            }
                            else
                            {
                                endShortFall += remainder;
                            }
                        }

                        startTime -= startShortFall;
                        endTime += endShortFall;
                    }

                    // The indices bracket the window: the first point at or after startTime and
                    // the last point at or before endTime.
                    var startIndex = Array.FindIndex(trajectoryPoints, y => y.TimeStamp >= startTime);
                    var endPointsIndex = Array.FindIndex(trajectoryPoints, y => y.TimeStamp > endTime) - 1;
                    var endIndex = endPointsIndex != -1 ? endPointsIndex : trajectoryPoints.Length - 1;
                    return new StaticPeriod(startTime, endTime, startIndex, endIndex);
                }).ToList();           
            }
        }
        return true;
    }
}
