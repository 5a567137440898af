/*
 * Defines the argument objects that carry GarroDex notifications from the code that raises events
 * to the handlers that read them. They cover compensation runs (progress updates, completion
 * flags, error messages, results), device and active-probe changes, tilt and level readings, image
 * updates and eight-axis updates. Each EventArgs subclass takes all its values in its constructor
 * and exposes them through get-only properties, so a handler can only read what the raiser
 * supplied. Nearly all constructors store their arguments without checks, while the two Velnonor
 * structs check the normal and error values before keeping them. PrecisionWindow is the one plain
 * class here whose fields stay settable after creation.
 */
using System;

namespace GarroDex.Interfaces
{
    /// <summary> Class definitions for the various event args passed with GarroDex events </summary>

    public class HardProbePlaneCompensationUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// The seven values are positional and all but the count share the type double, so a caller
        /// that swaps two arguments, for example a and b, gets no error. The handler just reads
        /// swapped values. No range or count check is made here.
        /// </summary>
        public HardProbePlaneCompensationUpdateEventArgs(int totalPointCountArg, double xArg, double yArg, double zArg, double aArg, double bArg, double cArg)
            { total_point_count = totalPointCountArg; x = xArg; y = yArg; z = zArg; a = aArg; b = bArg; c = cArg; }
        public int TotalPointCount { get { return total_point_count; } }
        public double X { get { return x; } }
        public double Y { get { return y; } }
        public double Z { get { return z; } }
        public double A { get { return a; } }
        public double B { get { return b; } }
        public double C { get { return c; } }
        int total_point_count;
        double x, y, z, a, b, c;
    }

    /// <summary>
    /// Has no fields or properties, so raising the event is itself the whole message and a handler
    /// can learn nothing more from the argument object.
    /// </summary>
    public class HoleCompensation7AxisRotationUpdateEventArgs : EventArgs
    {
        public HoleCompensation7AxisRotationUpdateEventArgs()
        {
        }
    }

    /// <summary>
    /// Carries a single flag set by the raiser. A value of false still arrives through the same
    /// event, so a handler has to test IsCompleted and cannot treat the event alone as success.
    /// </summary>
    public class HoleCompensationCompleteEventArgs : EventArgs
    {
        public HoleCompensationCompleteEventArgs(bool completedArg)
            { completed = completedArg; }
        public Boolean IsCompleted { get { return completed; } }
        Boolean completed;
    }

    public class HoleCompensationErrorEventArgs : EventArgs
    {
        /// <summary>
        /// The message is stored as given, with no null or content check, and Error returns that
        /// same stored value.
        /// </summary>
        public HoleCompensationErrorEventArgs(ProbeCompensationMessage errorArg)
            { p_error = errorArg; }
        public ProbeCompensationMessage Error { get { return p_error; } }
        ProbeCompensationMessage p_error;
    }

    public class HoleCompensationProbeAdapterUpdateEventArgs : EventArgs
    {
        public HoleCompensationProbeAdapterUpdateEventArgs()
        {
        }
    }

    public class HoleCompensationResultsEventArgs : EventArgs
    {
        /// <summary>
        /// The result and the validity flag are passed in separately and never compared here. The
        /// object can therefore hold a result together with IsValidSolution false, and that flag is
        /// the only validity signal a handler gets.
        /// </summary>
        public HoleCompensationResultsEventArgs(IProbeCompensation probeCompensationResultArg, bool isValidSolutionArg)
            { probe_compensation_result = probeCompensationResultArg; is_valid_solution = isValidSolutionArg; }
        public IProbeCompensation ProbeCompensationResult { get { return probe_compensation_result; } }
        public Boolean IsValidSolution { get { return is_valid_solution; } }
        IProbeCompensation probe_compensation_result;
        Boolean is_valid_solution;
    }

    public class HoleCompensationUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike the other array-taking constructors in this file, this one copies its array. The
        /// count, guidance flag and set number are stored as given.
        /// </summary>
        public HoleCompensationUpdateEventArgs(int totalPointCountArg, double[] coveredRegionsArg, bool guidanceArg, int nonGuidedSetArg)
        { total_point_count = totalPointCountArg;
            // Copies exactly the first six entries into a new array, so later writes by the caller
            // to its own array do not show through. An 8-element input keeps entries 0 to 5 and
            // drops 6 and 7. An input shorter than six throws IndexOutOfRangeException partway
            // through the loop, and a null input throws NullReferenceException before guidance is
            // stored.
            covered_regions = new double[6];
            for (int i = 0; i < 6; i++)
                covered_regions[i] = coveredRegionsArg[i];
          guidance = guidanceArg;
          non_guided_set = nonGuidedSetArg;
        }
        public int TotalPointCount { get { return total_point_count; } }
        /// <summary>
        /// Returns the internal six-element array itself, not a copy, so a handler that writes into
        /// it changes what any later handler of the same object reads.
        /// </summary>
        public double[] CoveredRegions { get { return covered_regions; } }
        public Boolean Guidance { get { return guidance; } }
        public int NonGuidedSet { get { return non_guided_set; } }
        int total_point_count;
        double[] covered_regions;
        Boolean guidance;
        int non_guided_set;
    }

    public class HoleCompensationSixAxisGuidedUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// The seven scalar and struct values are copied in, while the two region arrays are kept
        /// by reference (see below).
        /// </summary>
        public HoleCompensationSixAxisGuidedUpdateEventArgs(
                                  int totalPointCount,
                                  int currentSet,
                                  int totalSets,
                                  bool rotation,
                                  bool dataCollectionDone,
                                  EncoderAngle encoderThree,
                                  EncoderAngle encoderFive,
                                  EncoderAngle encoderSix,
                                  EncoderAngleRegion[] encoderFiveRegions,
                                  EncoderAngleRegion[] encoderSixRegions)
        {
        _total_point_count = totalPointCount;
        _current_set = currentSet;
        _total_sets = totalSets;
        _rotation = rotation;
        _data_collection_done = dataCollectionDone;
        _encoder_three = encoderThree;
        _encoder_five = encoderFive;
        _encoder_six = encoderSix;
        // Both region arrays are assigned by reference, not copied, so the event and its raiser
        // share them. Writes made to either array after the event is built are visible through
        // EncoderFiveRegions and EncoderSixRegions.
        _encoder_five_regions = encoderFiveRegions;
        _encoder_six_regions = encoderSixRegions;
        }
        public int TotalPointCount { get { return _total_point_count; } }
        public int CurrentSet { get { return _current_set; } }
        public int TotalSets { get { return _total_sets; } }
        public bool Rotation { get { return _rotation; } }
        public bool DataCollectionDone { get { return _data_collection_done; } }
        /// <summary>
        /// EncoderAngle is a struct, so each of these getters returns a copy. Assigning to, say,
        /// EncoderThree.Value on a local copy leaves the stored angle unchanged.
        /// </summary>
        public EncoderAngle EncoderThree { get { return _encoder_three; } }
        public EncoderAngle EncoderFive { get { return _encoder_five; } }
        public EncoderAngle EncoderSix { get { return _encoder_six; } }
        public EncoderAngleRegion[] EncoderFiveRegions { get { return _encoder_five_regions; } }
        public EncoderAngleRegion[] EncoderSixRegions { get { return _encoder_six_regions; } }

        // Structure to hold measurement angle data
        public struct EncoderAngle
        {
            /// <summary>
            /// Min, Max and Value are public, writable and unchecked. Nothing ensures Min &lt;=
            /// Value &lt;= Max, so a reader must not assume that order.
            /// </summary>
            public double Min;
            public double Max;
            public double Value;
        }

        // Structure to hold region data
        public struct EncoderAngleRegion
        {
            /// <summary>
            /// StartAngle need not be below EndAngle, and PointCount and Filled are set
            /// independently. A region with PointCount 0 may still be marked Filled if the raiser
            /// sets it that way.
            /// </summary>
            public double StartAngle;
            public double EndAngle;
            public int PointCount;
            public bool Filled;
        }

        int _total_point_count;
        int _current_set;
        int _total_sets;
        bool _rotation;
        bool _data_collection_done;
        /// <summary>
        /// The three angle fields hold their own copies of the structs passed to the constructor,
        /// unlike the region arrays, which stay shared.
        /// </summary>
        EncoderAngle _encoder_three;
        EncoderAngle _encoder_five;
        EncoderAngle _encoder_six;
        EncoderAngleRegion[] _encoder_five_regions;
        EncoderAngleRegion[] _encoder_six_regions;
    }

    public class ImageUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// The serial number and the image update object are stored as given, without null checks,
        /// and returned unchanged.
        /// </summary>
        public ImageUpdateEventArgs(string garroDexSerialNumber, IImageUpdate imageUpdate)
            { serial_number = garroDexSerialNumber; update = imageUpdate; }
        public String GarroDexSerialNumber { get { return serial_number; } }
        public IImageUpdate ImageUpdate { get { return update; } }
        String serial_number;
        IImageUpdate update;
    }

    /// <summary>
    /// IProbeConnectedEventArgs and IProbeDisconnectedEventArgs hold the same single serial number.
    /// Only the argument type, and the event it is raised with, tells a connect from a disconnect.
    /// </summary>
    public class IProbeConnectedEventArgs : EventArgs
    {
        public IProbeConnectedEventArgs(string garroDexSerialNumber)
            { serial_number = garroDexSerialNumber; }
        public String GarroDexSerialNumber { get { return serial_number; } }
        String serial_number;
    }

    public class IProbeDisconnectedEventArgs : EventArgs
    {
        public IProbeDisconnectedEventArgs(string garroDexSerialNumber)
            { serial_number = garroDexSerialNumber; }
        public String GarroDexSerialNumber { get { return serial_number; } }
        String serial_number;
    }

    public class LevelUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// The two angles are kept as float and the colour error as double, matching the parameter
        /// types. Nothing is converted or range-checked.
        /// </summary>
        public LevelUpdateEventArgs(float xAngleArg, float yAngleArg, double colorErrorArg)
            { x_angle = xAngleArg; y_angle = yAngleArg; color_error = colorErrorArg; }
        public float AngleX { get { return x_angle; } }
        public float AngleY { get { return y_angle; } }
        public double ColorError { get { return color_error; } }
        float x_angle;
        float y_angle;
        double color_error;
    }
    /// <summary>
    /// Like the other completion args, this holds only the flag passed in. Results for this run
    /// travel separately in LaserLineProbePlaneCompensationResultsEventArgs.
    /// </summary>
    public class LaserLineProbePlaneCompensationCompleteEventArgs : EventArgs
    {
        public LaserLineProbePlaneCompensationCompleteEventArgs(bool completedArg)
            { completed = completedArg; }
        public Boolean IsCompleted { get { return completed; } }
        bool completed;
    }

    public class LaserLineProbePlaneCompensationUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// The nineteen arguments are positional and grouped by the inline comments. Several
        /// neighbours share the type double, so a wrong order compiles and is stored without
        /// complaint.
        /// </summary>
        public LaserLineProbePlaneCompensationUpdateEventArgs(int currentSetArg,
                                                              int pointCountArg,
                                                              int lineCountArg,
                                                              ProbeCompensationMessage errorMessageArg,
                                                              /* For orientation */
                                                              double angleToleranceArg,
                                                              double maxOrientationAngleArg,
                                                              double minOrientationAngleArg,
                                                              /* For twist */
                                                              double idealTwistAngleArg,
                                                              double maxTwistAngleArg,
                                                              double minTwistAngleArg,
                                                              /* Current probe state */
                                                              double angleFromXArg,
                                                              double probeTwistArg,
                                                              /* For Line Position */
                                                              double angleFromZOrientationArg,
                                                              double projectionAngleArg,
                                                              double tiltAngleArg,
                                                              /* For vertical range coverage map */
                                                              int rangeBoundingHeightArg,
                                                              double verticalRangeArg,
                                                              int rangeRegionCountArg,
                                                              Boolean[] coveredRangeRegionsArg)
        {
            current_set = currentSetArg;
            point_count = pointCountArg;
            line_count = lineCountArg;
            error_message = errorMessageArg;
            angle_tolerance = angleToleranceArg;
            max_orientation_angle = maxOrientationAngleArg;
            min_orientation_angle = minOrientationAngleArg;
            ideal_twist_angle = idealTwistAngleArg;
            max_twist_angle = maxTwistAngleArg;
            min_twist_angle = minTwistAngleArg;
            angle_from_x = angleFromXArg;
            probe_twist = probeTwistArg;
            angle_from_z_orientation = angleFromZOrientationArg;
            // projectionAngleArg is stored in probe_direction_x and read back as ProbeDirectionX,
            // and tiltAngleArg likewise comes back as ProbeDirectionY. A handler must go by this
            // pairing, not by the parameter names.
            probe_direction_x = projectionAngleArg;
            probe_direction_y = tiltAngleArg;
            range_bounding_height = rangeBoundingHeightArg;
            vertical_range = verticalRangeArg;
            // RangeRegionCount is stored apart from the array and never compared with its length.
            // The covered-region array is kept by reference, so the raiser and handlers share the
            // same Boolean[] instance.
            range_region_count = rangeRegionCountArg;
            covered_range_regions = coveredRangeRegionsArg;
        }
        public int CurrentSet { get { return current_set; } }
        public int PointCount { get { return point_count; } }
        public int LineCount { get { return line_count; } }
        public ProbeCompensationMessage ErrorMessage { get { return error_message; } }
        public double AngleTolerance { get { return angle_tolerance; } }
        public double MaxOrientationAngle { get { return max_orientation_angle; } }
        public double MinOrientationAngle { get { return min_orientation_angle; } }
        public double IdealTwistAngle { get { return ideal_twist_angle; } }
        public double MaxTwistAngle { get { return max_twist_angle; } }
        public double MinTwistAngle { get { return min_twist_angle; } }
        public double AngleFromX { get { return angle_from_x; } }
        public double ProbeTwist { get { return probe_twist; } }
        public double AngleFromZOrientation { get { return angle_from_z_orientation; } }
        public double ProbeDirectionX { get { return probe_direction_x; } }
        public double ProbeDirectionY { get { return probe_direction_y; } }
        public int RangeBoundingHeight { get { return range_bounding_height; } }
        public double VerticalRange { get { return vertical_range; } }
        public int RangeRegionCount { get { return range_region_count; } }
        public Boolean[] CoveredRangeRegions { get { return covered_range_regions; } }

        int current_set;
        int point_count;
        int line_count;
        ProbeCompensationMessage error_message;
        double angle_tolerance;
        double max_orientation_angle;
        double min_orientation_angle;
        double ideal_twist_angle;
        double max_twist_angle;
        double min_twist_angle;
        double angle_from_x;
        double probe_twist;
        double angle_from_z_orientation;
        double probe_direction_x;
        double probe_direction_y;
        int range_bounding_height;
        double vertical_range;
        int range_region_count;
        Boolean[] covered_range_regions;
    }
    public class LaserLineProbePlaneCompensationResultsEventArgs : EventArgs
    {
        /// <summary>
        /// The compensation result, pixel offset and validity flag are independent inputs.
        /// IsValidSolution false does not clear or change the other two.
        /// </summary>
        public LaserLineProbePlaneCompensationResultsEventArgs(IProbeCompensation compensationResultArg, double pixelOffsetArg, bool isValidSolutionArg)
            { llp_plane_compensation_result = compensationResultArg; pixel_offset = pixelOffsetArg;  is_valid_solution = isValidSolutionArg; }
        public IProbeCompensation CompensationResult { get { return llp_plane_compensation_result; } }
        public double PixelOffset { get { return pixel_offset; } }
        public Boolean IsValidSolution { get { return is_valid_solution; } }
        IProbeCompensation llp_plane_compensation_result;
        double pixel_offset;
        bool is_valid_solution;
    }

    /// <summary>
    /// Carries only the serial number of the probe named by the raiser, with no copy of any earlier
    /// active probe.
    /// </summary>
    public class ActiveProbeChangedUpdateEventArgs : EventArgs
    {
        public ActiveProbeChangedUpdateEventArgs(string garroDexSerialNumber)
            { serial_number = garroDexSerialNumber; }
        public String GarroDexSerialNumber { get { return serial_number; } }
        String serial_number;
    }

    /// <summary>
    /// Same shape as the other completion args: one flag, stored and returned unchanged.
    /// </summary>
    public class SpatCompleteEventArgs : EventArgs
    {
        public SpatCompleteEventArgs(bool completedArg)
            { completed = completedArg; }
        public Boolean IsCompleted { get { return completed; } }
        Boolean completed;
    }

    public class SpatErrorEventArgs : EventArgs
    {
        /// <summary>
        /// The SPAT error message is kept exactly as passed in, with no null check.
        /// </summary>
        public SpatErrorEventArgs(ProbeCompensationMessage errorArg)
            { p_error = errorArg; }
        public ProbeCompensationMessage Error { get { return p_error; } }
        ProbeCompensationMessage p_error;
    }

    public class SpatResultsEventArgs : EventArgs
    {
        /// <summary>
        /// SpatReportAvailable and SpatReport are separate inputs that are never compared here. A
        /// handler that wants the report should test the flag, since the constructor does not tie
        /// the two together.
        /// </summary>
        public SpatResultsEventArgs(double xResult, double yResult, double zResult, double armSpec,
                                    bool spatPassed, bool spatReportAvailable, ISpatReport spatReport)
            { x = xResult; y = yResult; z = zResult; arm_spec = armSpec;
              spat_passed = spatPassed; spat_report_avail = spatReportAvailable;
              spat_report = spatReport; }
        public double XResult { get { return x; } }
        public double YResult { get { return y; } }
        public double ZResult { get { return z; } }
        public double ArmSpec { get { return arm_spec; } }
        public Boolean SpatPassed { get { return spat_passed; } }
        public Boolean SpatReportAvailable { get { return spat_report_avail; } }
        public ISpatReport SpatReport { get { return spat_report; } }
        double x;
        double y;
        double z;
        double arm_spec;
        Boolean spat_passed;
        Boolean spat_report_avail;
        ISpatReport spat_report;
    }

    public class SpatUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// The constructor takes slidingValue, arrowDirection, userStarted in that order, which
        /// differs from the order the properties are declared in. Callers must follow the parameter
        /// list.
        /// </summary>
        public SpatUpdateEventArgs(double slidingValue, int arrowDirection, bool userStarted)
            { sliding_value = slidingValue; arrow_direction = arrowDirection; user_started = userStarted; }
        public Double SlidingValue { get { return sliding_value; } }
        public Boolean UserStarted { get { return user_started; } }
        public int ArrowDirection { get { return arrow_direction; } }
        double sliding_value;
        Boolean user_started;
        int arrow_direction;
    }

    public class SphereCompensationCompleteEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike the other completion args, which carry only a flag, this one also carries the
        /// result, the sphere radius and a validity flag. None of them is checked against the
        /// others.
        /// </summary>
        public SphereCompensationCompleteEventArgs(IProbeCompensation compensationResultArg, double sphereRadiusArg, bool isValidSolutionArg)
            { result = compensationResultArg; sphere_radius = sphereRadiusArg; is_valid_solution = isValidSolutionArg; }
        public IProbeCompensation CompensationResult { get { return result; } }
        public double SphereRadius { get { return sphere_radius; } }
        public Boolean IsValidSolution { get { return is_valid_solution; } }
        IProbeCompensation result;
        double sphere_radius;
        Boolean is_valid_solution;
    }

    public class SphereCompensationDataUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// The twelve arguments are positional. The three base Euler values map one to one onto
        /// BaseEulerA, BaseEulerB and BaseEulerC through base_a, base_b and base_c.
        /// </summary>
        public SphereCompensationDataUpdateEventArgs(int totalPointCountArg,
                                                     CompensationSet currentSetArg,
                                                     int measurePointIndexArg,
                                                     int measurePointCountArg,
                                                     double baseEulerA,
                                                     double baseEulerB,
                                                     double baseEulerC,
                                                     double coneOpeningAngleErrorArg,
                                                     double probeTwistAngleErrorArg,
                                                     double spacingAngleErrorArg,
                                                     double absMaxProbeTwistAngleArg,
                                                     double absMaxProbeDirectionAngleArg)
        {
            total_point_count = totalPointCountArg;
            current_set = currentSetArg;
            // The point index and point count are stored unchecked, so an index equal to or above
            // the count is kept as given.
            measure_point_index = measurePointIndexArg;
            measure_point_count = measurePointCountArg;
            base_a = baseEulerA;
            base_b = baseEulerB;
            base_c = baseEulerC;
            cone_opening_angle_error = coneOpeningAngleErrorArg;
            probe_twist_angle_error = probeTwistAngleErrorArg;
            spacing_angle_error = spacingAngleErrorArg;
            abs_max_probe_twist_angle = absMaxProbeTwistAngleArg;
            abs_max_probe_direction_angle = absMaxProbeDirectionAngleArg;
        }
        public int TotalPointCount { get { return total_point_count; } }
        public CompensationSet CurrentSet { get { return current_set; } }
        public int MeasurePointIndex { get { return measure_point_index; } }
        public int MeasurePointCount { get { return measure_point_count; } }
        public double BaseEulerA { get { return base_a; } }
        public double BaseEulerB { get { return base_b; } }
        public double BaseEulerC { get { return base_c; } }
        /// <summary>
        /// The three error angles and the two absolute maxima are simply carried through. No
        /// comparison between an error and its maximum is made here.
        /// </summary>
        public double ConeOpeningAngleError { get { return cone_opening_angle_error; } }
        public double ProbeTwistAngleError { get { return probe_twist_angle_error; } }
        public double SpacingAngleError { get { return spacing_angle_error; } }
        public double AbsMaxProbeTwistAngle { get { return abs_max_probe_twist_angle; } }
        public double AbsMaxProbeDirectionAngle { get { return abs_max_probe_direction_angle; } }
        int total_point_count;
        CompensationSet current_set;
        int measure_point_index;
        int measure_point_count;
        double base_a;
        double base_b;
        double base_c;
        double cone_opening_angle_error;
        double probe_twist_angle_error;
        double spacing_angle_error;
        double abs_max_probe_twist_angle;
        double abs_max_probe_direction_angle;
    }

    public class SphereCompensationErrorEventArgs : EventArgs
    {
        public SphereCompensationErrorEventArgs(ProbeCompensationMessage errorArg)
            { p_error = errorArg; }
        public ProbeCompensationMessage Error { get { return p_error; } }
        ProbeCompensationMessage p_error;
    }

    /// <summary>
    /// Has no data, so only the raising of the event carries meaning.
    /// </summary>
    public class SphereCompensationProbeAdapterUpdateEventArgs : EventArgs
    {
        public SphereCompensationProbeAdapterUpdateEventArgs()
        { }
    }

    public class TiltUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// InRange is decided by the raiser and passed in. It is not derived here from AngleX or
        /// AngleY, so the flag and the angles can disagree.
        /// </summary>
        public TiltUpdateEventArgs(float xAngleArg, float yAngleArg, bool inRangeArg)
            { x_angle = xAngleArg; y_angle = yAngleArg; in_range = inRangeArg; }
        public float AngleX { get { return x_angle; } }
        public float AngleY { get { return y_angle; } }
        public bool InRange { get { return in_range; } }
        float x_angle;
        float y_angle;
        Boolean in_range;
    }

    public class UserCompensationCompleteEventArgs : EventArgs
    {
        public UserCompensationCompleteEventArgs(bool completedArg)
            { completed = completedArg; }
        public Boolean IsCompleted { get { return completed; } }
        bool completed;
    }

    /// <summary>
    /// Holds the error message for this kind of run exactly as given.
    /// </summary>
    public class UserCompensationErrorEventArgs : EventArgs
    {
        public UserCompensationErrorEventArgs(ProbeCompensationMessage errorArg)
            { p_error = errorArg; }
        public ProbeCompensationMessage Error { get { return p_error; } }
        ProbeCompensationMessage p_error;
    }

    public class UserCompensationResultsEventArgs : EventArgs
    {
        /// <summary>
        /// Takes current then previous X, Y and Z as six positional doubles. Passing the previous
        /// set first compiles and would swap XResult with XResultPrevious without any error.
        /// </summary>
        public UserCompensationResultsEventArgs(double xResult, double yResult, double zResult,
                                                double xResultPrevious, double yResultPrevious, double zResultPrevious)
            { x = xResult; y = yResult; z = zResult;
              x_prev = xResultPrevious; y_prev = yResultPrevious; z_prev = zResultPrevious; }
        public double XResult { get { return x; } }
        public double YResult { get { return y; } }
        public double ZResult { get { return z; } }
        public double XResultPrevious { get { return x_prev; } }
        public double YResultPrevious { get { return y_prev; } }
        public double ZResultPrevious { get { return z_prev; } }
        double x;
        double y;
        double z;
        double x_prev;
        double y_prev;
        double z_prev;
    }

    public class UserCompensationUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// Same layout and parameter order as SpatUpdateEventArgs: slidingValue, arrowDirection,
        /// userStarted, with ArrowDirection stored as a plain int that is not checked.
        /// </summary>
        public UserCompensationUpdateEventArgs(double slidingValue, int arrowDirection, bool userStarted)
            { sliding_value = slidingValue; arrow_direction = arrowDirection; user_started = userStarted; }
        public Double SlidingValue { get { return sliding_value; } }
        public Boolean UserStarted { get { return user_started; } }
        public int ArrowDirection { get { return arrow_direction; } }
        double sliding_value;
        Boolean user_started;
        int arrow_direction;
    }

    /// <summary>
    /// A mutable set of four integer edges with public getters and setters. No relation between the
    /// edges is kept, so Left may exceed Right or Top exceed Bottom, and a new instance has all
    /// four at zero.
    /// </summary>
    public class PrecisionWindow
    {
        private int _top;
        private int _bottom;
        private int _left;
        private int _right;

        public int Top
        {
            set { _top = value; }
            get { return _top; }
        }
        public int Bottom
        {
            set { _bottom = value; }
            get { return _bottom; }
        }
        public int Left
        {
            set { _left = value; }
            get { return _left; }
        }

        public int Right
        {
            set { _right = value; }
            get { return _right; }
        }
    }

    public class VelnonorEightAxisUpdateEventArgs : EventArgs
    {
        public VelnonorEightAxisUpdateEventArgs(string garroDexSerialNumber, IVelnonorEightAxisUpdate VelnonorEightAxisUpdate)
        { serial_number = garroDexSerialNumber; update = VelnonorEightAxisUpdate; }
        public String GarroDexSerialNumber { get { return serial_number; } }
        public IVelnonorEightAxisUpdate VelnonorEightAxisUpdate { get { return update; } }
        String serial_number;
        IVelnonorEightAxisUpdate update;
    }

    /// <summary>
    /// Fields are private and every property is get-only, so once built a value cannot be changed
    /// in place. Being a struct, each assignment or pass by value copies it.
    /// </summary>
    public struct VelnonorEightAxisCompensation
    {
        VelnonorPoint3D _centroid;          // Sphere centroid
        VelnonorVector3D _normal;            // Tip Normal wrt centroid with modulus = 1
        double _radialError;             // Radial error
        double _verticalError;           // Sphere Vertical +/- error
        double _tangentialError;         // Sphere Tangential +/- error
        DateTime _compDate;              // Compensation date
        Boolean _isValid;                // Is compensation valid
        /// <summary>
        /// The id is stored as given, with no uniqueness or sign check.
        /// </summary>
        int _id;                         // identifying number (index)

        /// <summary>
        /// Validates the normal and the three error bounds before storing anything, so a thrown
        /// ArgumentException leaves no partly built value. The parameter name passed to each
        /// exception matches the constructor argument that failed. Messages name
        /// VelnonorEightAxisParameters even here, so the type name in a message does not show which
        /// struct threw.
        /// </summary>
        public VelnonorEightAxisCompensation(VelnonorPoint3D centroid, VelnonorVector3D normal, double radialError, double verticalError,
            double tangentialError, DateTime compensationDate, Boolean isValid, int id)
        {
            _centroid = centroid;
            // The squared length is built up as I², then plus J², then plus K², and its square
            // root is the modulus. For (0.6, 0.8, 0) that gives 0.36 + 0.64 + 0 = 1.0, so the
            // modulus is 1.0 and the check passes.
            double squaredI = normal.I * normal.I;
            double squaredIJ = normal.J * normal.J + squaredI;
            double squaredLength = normal.K * normal.K + squaredIJ;
            double unitVectorModulus = Math.Sqrt(squaredLength);
            // Accepts a modulus from 0.999 to 1.001 inclusive. For (0.6, 0.8, 0.1) the squared
            // length is 1.01 and the modulus is about 1.004987. That is off by about 0.004987,
            // which is above 0.001, so the constructor throws. The normal is kept as passed and is
            // not rescaled to length 1.
            if (Math.Abs(1.0 - unitVectorModulus) > 0.001)
            {
                throw new ArgumentException("VelnonorEightAxisParameters - Normal must be a unit vector with an absolute error of 0.001.", "normal");
            }
            _normal = normal;
            // Only negative values are rejected, so 0.0 is allowed for the radial error and
            // likewise for the vertical and tangential errors. The three checks run in this order,
            // so when several are negative the exception names radialError first.
            if (radialError < 0.0)
            {
                throw new ArgumentException("VelnonorEightAxisParameters - Radial error must be greater >= 0.0.", "radialError");
            }
            if (verticalError < 0.0)
            {
                throw new ArgumentException("VelnonorEightAxisParameters - Vertical error must be greater >= 0.0.", "verticalError");
            }
            if (tangentialError < 0.0)
            {
                throw new ArgumentException("VelnonorEightAxisParameters - Tangential error must be greater >= 0.0.", "tangentialError");
            }
            _radialError = radialError;
            _verticalError = verticalError;
            _tangentialError = tangentialError;
            // The date and the validity flag come straight from the caller. _isValid is not set
            // from the checks above, so a value that passed every check can still report IsValid
            // false.
            _compDate = compensationDate;
            _isValid = isValid;
            _id = id;
        }

        public VelnonorPoint3D Centroid { get { return _centroid; } }
        public VelnonorVector3D Normal { get { return _normal; } }
        public double RadialError { get { return _radialError; } }
        public double VerticalError { get { return _verticalError; } }
        public double TangentialError { get { return _tangentialError; } }
        public DateTime CompensationDate { get { return _compDate; } }
        public Boolean IsValid { get { return _isValid; } }
        public int Id { get { return _id; } }
    }

    /// <summary>
    /// Same fields and checks as VelnonorEightAxisCompensation without the id. The private setters
    /// are never called in the shown code, so after construction the values do not change. As with
    /// the other struct, default(VelnonorEightAxisParameters) bypasses validation.
    /// </summary>
    public struct VelnonorEightAxisParameters
    {
        /// <summary>
        /// Same fields as VelnonorEightAxisCompensation minus the id, with the same meanings given
        /// in the trailing comments.
        /// </summary>
        VelnonorPoint3D _centroid;          // Sphere centroid
        VelnonorVector3D _normal;            // Tip Normal wrt centroid with modulus = 1
        double _radialError;             // Radial error
        double _verticalError;           // Sphere Vertical +/- error
        double _tangentialError;         // Sphere Tangential +/- error
        DateTime _compDate;              // Compensation date
        Boolean _isValid;                // Is compensation valid

        public VelnonorEightAxisParameters(VelnonorPoint3D centroid, VelnonorVector3D normal, double radialError, double verticalError,
            double tangentialError, DateTime compensationDate, Boolean isValid)
        {
            _centroid = centroid;
            // Same sum as in the compensation struct: I², plus J², plus K², then the square root.
            // (0, 0, 1) passes with a modulus of exactly 1.0.
            double squaredI = normal.I * normal.I;
            double squaredIJ = normal.J * normal.J + squaredI;
            double squaredLength = normal.K * normal.K + squaredIJ;
            double unitVectorModulus = Math.Sqrt(squaredLength);
            // Same 0.001 band as the other struct, so a normal accepted by one constructor is
            // accepted by the other.
            if (Math.Abs(1.0 - unitVectorModulus) > 0.001)
            {
                throw new ArgumentException("VelnonorEightAxisParameters - Normal must be a unit vector with an absolute error of 0.001.", "normal");
            }
            _normal = normal;
            // Zero errors pass, and the checks run radial, vertical, tangential, so the first
            // negative one in that order is the one reported.
            if (radialError < 0.0)
            {
                throw new ArgumentException("VelnonorEightAxisParameters - Radial error must be greater >= 0.0.", "radialError");
            }
            if (verticalError < 0.0)
            {
                throw new ArgumentException("VelnonorEightAxisParameters - Vertical error must be greater >= 0.0.", "verticalError");
            }
            if (tangentialError < 0.0)
            {
                throw new ArgumentException("VelnonorEightAxisParameters - Tangential error must be greater >= 0.0.", "tangentialError");
            }
            _radialError = radialError;
            _verticalError = verticalError;
            _tangentialError = tangentialError;
            _compDate = compensationDate;
            // As in the other struct, IsValid is whatever the caller passed and is not derived
            // from the validation above.
            _isValid = isValid;
        }

        /// <summary>
        /// Each property has a private setter alongside its getter. Only code inside this struct
        /// can assign through them, and none of the shown members does.
        /// </summary>
        public VelnonorPoint3D Centroid { get { return _centroid; } private set { _centroid = value; } }
        public VelnonorVector3D Normal { get { return _normal; } private set { _normal = value; } }
        public double RadialError { get { return _radialError; } private set { _radialError = value; } }
        public double VerticalError { get { return _verticalError; } private set { _verticalError = value; } }
        public double TangentialError { get { return _tangentialError; } private set { _tangentialError = value; } }
        public DateTime CompensationDate { get { return _compDate; } private set { _compDate = value; } }
        public Boolean IsValid { get { return _isValid; } private set { _isValid = value; } }
    }

}
