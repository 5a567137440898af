/*
 * Holds the options for extracting static periods from a trajectory, with their defaults, and
 * exposes static minimum and maximum bounds for the numeric options.
 */
using GarviTor.Revo.DataProcessing;

namespace GarviTor.Tools.Flash.Common
{
    public class StaticExtractionSettings
    {
        public string TrajectoryFileIn { get; set; }
        public string DiagnosticsFileIn { get; set; }
        public bool IncludeAtStart { get; set; }
        public bool IncludeAtEnd { get; set; }
        public bool RequireStationaryScanner { get; set; }

        public double VelocityThreshold { get; set; } = TrajectoryMaths.DefaultVelocityThreshold;

        public uint MinimumStaticDurationS { get; set; } = 15;

        public double WindowExtentBeforeUserEvent { get; set; } = 1;

        public double WindowExtentAfterUserEvent { get; set; } = 44;

        /// <summary>
        /// Nothing in this class applies these bounds to the setters; the defaults of 15, 1 and 44
        /// fall inside the duration and window bounds.
        /// </summary>
        public static double MinimumVelocityThreshold => 0.01;
        public static double MaximumVelocityThreshold => 1.0;

        public static int MinimumStaticDuration => 1;
        public static int MaximumStaticDuration => 120;
        
        public static double MinimumWindowExtentBeforeUserEvent => 0.0;
        public static double MaximumWindowExtentBeforeUserEvent => 30.0;

        public static double MinimumWindowExtentAfterUserEvent => 0.0;
        public static double MaximumWindowExtentAfterUserEvent => 90.0;
    }
}
