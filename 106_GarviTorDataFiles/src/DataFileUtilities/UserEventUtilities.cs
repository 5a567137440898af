using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.DataFiles.Files;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.Interpolants;
using GarviTor.General.Logging;
using GarviTor.Revo.DataProcessing;

namespace GarviTor.DataFiles.DataFileUtilities
{
    public static class UserEventUtilities
    {
        /// <summary>
        /// Window extents are in seconds, measured around each user event timestamp.
        /// </summary>
        private const double s_FlashDefaultWindowExtentBeforeUserEvent = 1; // 1 second is enough in static to ensure the user pressed the button
        private const double s_FlashDefaultWindowExtentAfterUserEvent = 14; // Everything within 15 seconds of a valid static user event, either preceeding or succeeding, is considered to be part of one static capture
        private const uint s_FlashDefaultMinimumStaticDurationS = 15; //long statics are used for extracting spheres, only accept long statics

        /// <summary>
        /// Derives the static times from the user events
        /// </summary>
        /// <param name="logger">A convenient logger object, if you've got one handy</param>
        /// <param name="trajectoryFilePath">Path to the trajectory file</param>
        /// <param name="diagnosticsFilePath">Path to the diagnostics file</param>
        /// <param name="staticPeriods">Found static periods</param>
        /// <param name="staticPoints">Static user event points on the trajectory</param>
        /// <param name="errorMessage">Error message explaining the failure</param>
        /// <returns>Whether the process worked or not</returns>
        public static bool DeriveStaticsFromUserEvents(Logger logger, string trajectoryFilePath, string diagnosticsFilePath, out IList<StaticPeriod> staticPeriods, out IList<GeoXYZDataPoint> staticPoints, out string errorMessage)
        {
            // Forwards the logger's Info and Warning methods as the progress and warning
            // callbacks, so the logger must not be null.
            return DeriveStaticsFromUserEvents(trajectoryFilePath, diagnosticsFilePath, out staticPeriods, out staticPoints, out errorMessage, logger.Info, logger.Warning);
        }

        /// <summary>
        /// Derives the static times from the user events
        /// </summary>
        /// <param name="trajectoryFilePath">Path to the trajectory file</param>
        /// <param name="diagnosticsFilePath">Path to the diagnostics file</param>
        /// <param name="staticPeriods">Found static periods</param>
        /// <param name="staticPoints">Static user event points on the trajectory</param>
        /// <param name="errorMessage">Error message explaining the failure</param>
        /// <param name="onProgressUpdate">Action to handle an informational message</param>
        /// <param name="onWarningUpdate">Action to handle a warning message</param>
        /// <returns>Whether the process worked or not</returns>
        public static bool DeriveStaticsFromUserEvents(string trajectoryFilePath, string diagnosticsFilePath, out IList<StaticPeriod> staticPeriods, out IList<GeoXYZDataPoint> staticPoints, out string errorMessage, Action<string> onProgressUpdate = null, Action<string> onWarningUpdate = null)
        {
            staticPeriods = null;
            staticPoints = null;

            if (!GetUserEventTimestamps(diagnosticsFilePath, out var noUserEvents, out var userEventTimestamps, out errorMessage, onWarningUpdate)) return false;
            // Having no user events counts as success, with both out lists still null. Callers
            // must treat null as "no statics" rather than as a failure.
            if (noUserEvents) return true;
            if (!GetTrajectorySpline(trajectoryFilePath, out var trajectoryCubicHermiteSpline, out errorMessage)) return false;
            // Passed by ref so this call can drop timestamps; the count check below sees the
            // reduced list.
            if (!TrajectoryMaths.GetUserEventControlPointsOnTrajectory(trajectoryCubicHermiteSpline, ref userEventTimestamps, out var userEventControlPoints, out errorMessage, onProgressUpdate)) return false;

            // Events existed in the diagnostics file but none remained once they were placed on
            // the trajectory. This is an error, unlike having no events at all.
            if (userEventTimestamps.Count == 0)
            {
                errorMessage = "No static user events present during the scan";
                return false;
            }

            // The windows are 1 s before and 14 s after each event, with a 15 s minimum duration.
            // For example, an event at t=100 covers 99 to 114, so a static counts only if
            // FindStatics can reach at least 15 s.
            if (!TrajectoryMaths.FindStatics(trajectoryFilePath, userEventTimestamps, s_FlashDefaultWindowExtentBeforeUserEvent, s_FlashDefaultWindowExtentAfterUserEvent, s_FlashDefaultMinimumStaticDurationS, out _, out staticPeriods, out errorMessage)) return false;
            if (staticPeriods == null || staticPeriods.Count == 0)
            {
                errorMessage = "No static time periods of sufficient duration could be derived using the user events";
                return false;
            }

            // One point per control point, independent of how many static periods were found.
            staticPoints = userEventControlPoints.Select(x => x.Position).ToList();

            return true;
        }

        private static bool GetUserEventTimestamps(Logger logger, string diagnosticsFilePath, out bool noUserEvents, out List<double> userEventTimestamps, out string errorMessage)
        {
            return GetUserEventTimestamps(diagnosticsFilePath, out noUserEvents, out userEventTimestamps, out errorMessage, logger.Warning);
        }

        private static bool GetUserEventTimestamps(string diagnosticsFilePath, out bool noUserEvents, out List<double> userEventTimestamps, out string errorMessage, Action<string> onWarningUpdate = null)
        {
            noUserEvents = false;
            userEventTimestamps = new List<double>();
            errorMessage = string.Empty;

            var diagnosticsFile = new DiagnosticsFile(diagnosticsFilePath);
            if (!diagnosticsFile.Read(out errorMessage)) return false;
            if (!diagnosticsFile.GetUserEventTimestamps(out userEventTimestamps, out errorMessage)) return false;

            // An empty or null list is a valid outcome (treated as a mobile scan), not a failure.
            if (userEventTimestamps == null || userEventTimestamps.Count == 0) // Means we're okay to call this a Mobile scan
            {
                onWarningUpdate?.Invoke("No user events are present in the diagnostics file.");
                noUserEvents = true;
                return true;
            }

            // Distinct keeps the first occurrence of each value and preserves order. Exact double
            // equality is used, so near-equal times both survive.
            userEventTimestamps = userEventTimestamps.Distinct().ToList(); // Some datasets appear to contain duplication.

            return true;
        }

        private static bool GetTrajectorySpline(string trajectoryFilePath, out CubicHermiteSpline<GeoXYZDataPoint> trajectoryCubicHermiteSpline, out string errorMessage)
        {
            trajectoryCubicHermiteSpline = null;

            if (!TrajectoryFileHandlerFactory.ConstructHandler(trajectoryFilePath, out var trajectoryFileHandler, out errorMessage)) return false;
            if (!trajectoryFileHandler.Read(out errorMessage)) return false;
            if (!trajectoryFileHandler.CreateTrajectorySpline(out trajectoryCubicHermiteSpline, out errorMessage)) return false;

            return true;
        }

        /// <summary>
        /// Retrieves user event times from file and calculates the time elapsed between them
        /// </summary>
        /// <param name="type">The type of user event to obtain</param>
        /// <param name="diagnosticsFilePath">Path to the diagnostics file</param>
        /// <param name="trajectoryFilePath">Path to the trajectory file</param>
        /// <param name="userEvents">The list of user event times converted to trajectory points</param>
        /// <param name="errorMessage">Description of failure reason</param>
        /// <param name="onProgressUpdate">Action handling a user updatable message regarding progress</param>
        /// <returns>Whether the process ran successfully</returns>
        public static bool GetUserEventsOnTrajectory(DiagnosticsUserEvent.UserEventType type, string diagnosticsFilePath, string trajectoryFilePath, out List<DiagnosticsUserEvent> userEvents, out string errorMessage, Action<string> onProgressUpdate = null)
        {
            userEvents = null;

            onProgressUpdate?.Invoke("Reading input files...");

            var diagnosticsFile = new DiagnosticsFile(diagnosticsFilePath);
            if (!diagnosticsFile.Read(out errorMessage)) return false;

            if (!TrajectoryFileHandlerFactory.ConstructHandler(trajectoryFilePath, out var trajectoryFile, out errorMessage)) return false;
            if (!trajectoryFile.Read(out errorMessage)) return false;

            return GetUserEventsOnTrajectory(type, diagnosticsFile, trajectoryFile, out userEvents, out errorMessage, onProgressUpdate);
        }

        /// <summary>
        /// Retrieves user event times from file and calculates the time elapsed between them
        /// </summary>
        /// <param name="type">The type of user event to obtain</param>
        /// <param name="diagnosticsFile">The diagnostics file</param>
        /// <param name="trajectoryFile">The trajectory file</param>
        /// <param name="userEvents">The list of user event times converted to trajectory points</param>
        /// <param name="errorMessage">Description of failure reason</param>
        /// <param name="onProgressUpdate">Action handling a user updatable message regarding progress</param>
        /// <returns>Whether the process ran successfully</returns>
        public static bool GetUserEventsOnTrajectory(DiagnosticsUserEvent.UserEventType type, DiagnosticsFile diagnosticsFile, TrajectoryDataFile trajectoryFile, out List<DiagnosticsUserEvent> userEvents, out string errorMessage, Action<string> onProgressUpdate = null)
        {
            userEvents = null;

            onProgressUpdate?.Invoke("Searching for " + type.ToString().ToLower() + " point user events...");
            if (!diagnosticsFile.GetUserEventTimestamps(type, out var userEventTimestamps, out errorMessage)) return false;
            if (userEventTimestamps.Count == 0)
            {
                onProgressUpdate?.Invoke("No " + type.ToString().ToLower() + " point user events were recorded.");
                return true;
            }
            onProgressUpdate?.Invoke($"{userEventTimestamps.Count} {type.ToString().ToLower()} point user events found.");

            onProgressUpdate?.Invoke("Calculating positions...");
            if (!trajectoryFile.CreateTrajectorySpline(out CubicHermiteSpline<XYZRPHPoint> trajectoryCubicHermiteSpline, out errorMessage)) return false;
            var startTimestamp = trajectoryCubicHermiteSpline.InputRangeStart;
            var endTimestamp = trajectoryCubicHermiteSpline.InputRangeEnd;
            // The spline can only interpolate inside its time range. Events outside it are dropped
            // here and listed below, and the bounds are inclusive.
            var correctTimestamps = userEventTimestamps.Where(x => x >= startTimestamp && x <= endTimestamp).ToList();

            if (!trajectoryCubicHermiteSpline.InterpolateList(correctTimestamps, out var positionsAtUserEvents, out errorMessage)) return false;

            userEvents = new List<DiagnosticsUserEvent>();

            // Positions line up index-for-index with correctTimestamps, so the filtered list must
            // be the one passed to InterpolateList.
            for (var i = 0; i < correctTimestamps.Count(); i++)
                userEvents.Add(new DiagnosticsUserEvent(type, correctTimestamps[i], positionsAtUserEvents[i]));

            onProgressUpdate?.Invoke($"{userEvents.Count} out of {userEventTimestamps.Count} {type.ToString().ToLower()} point user events were kept.");
            if (userEvents.Count < userEventTimestamps.Count)
            {
                onProgressUpdate?.Invoke($"The other {userEventTimestamps.Count - userEvents.Count} " + type.ToString().ToLower() + " point user events were discarded:");
                foreach (var overlapTimestamp in userEventTimestamps.Where(x => x < startTimestamp || x > endTimestamp).ToList())
                    onProgressUpdate?.Invoke($"At {overlapTimestamp} - recorded {(overlapTimestamp < startTimestamp ? "before trajectory start" : "after trajectory end")}.");
            }

            // Reset because the earlier calls may have left text in errorMessage even on success.
            errorMessage = "";
            return true;
        }
    }
}
