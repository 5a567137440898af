/*
 * Holds every setting for one extraction run: input and output paths, static-detection thresholds
 * and the time window around user events. The static Minimum/Maximum properties state ranges, but
 * these setters do not clamp or check values against them.
 */
using GarviTor.DataFiles.Files;
using GarviTor.Revo.DataProcessing;

namespace StaticCloud.Common;

public class ProcessingParameters
{
    public string TrajectoryFileIn { get; set; }

    public string PointCloudFileIn { get; set; }

    /// <summary>
    /// Each static cloud is written to this base name with _1, _2 and so on appended.
    /// </summary>
    public string StaticPointCloudFileOutBase { get; set; }

    public double VelocityThreshold { get; set; } = TrajectoryMaths.DefaultVelocityThreshold;

    public uint MinimumStaticDurationS { get; set; } = TrajectoryMaths.DefaultStaticDuration;

    /// <summary>
    /// Null or empty selects velocity-only detection; a path switches extraction to user-event
    /// windows.
    /// </summary>
    public string DiagnosticsFileIn { get; set; } = null;

    /// <summary>
    /// Null or empty means no mobile cloud is written.
    /// </summary>
    public string MobilePointCloudFileOut { get; set; } = null;

    public bool IncludeAtStart { get; set; } = false;

    public bool IncludeAtEnd { get; set; } = false;

    public static double MinimumVelocityThreshold => 0.01;

    public static double MaximumVelocityThreshold => 1;

    public static int MinimumStaticDuration => 1;

    public static int MaximumStaticDuration => 10;

    public double WindowExtentBeforeUserEvent { get; set; } = 1;

    public static double MinimumWindowExtentBeforeUserEvent => 0;

    public static double MaximumWindowExtentBeforeUserEvent => 30;

    public double WindowExtentAfterUserEvent { get; set; } = 13;

    public bool RequireStationaryScanner { get; set; }

    public static double MinimumWindowExtentAfterUserEvent => 0;

    public static double MaximumWindowExtentAfterUserEvent => 30;
}
