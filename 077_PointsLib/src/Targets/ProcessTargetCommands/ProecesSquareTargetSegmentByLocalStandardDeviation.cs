/*
 * Holds a local multiplier tolerance, a minimum neighbour count and a search radius for segmenting
 * a square target by local standard deviation. It builds an action that checks the target type and
 * forwards the three values to SquareTarget.SegmentByLocalStandardDeviation. All three must be
 * above zero when set through the properties or the three-argument constructor. The parameterless
 * constructor leaves them at zero.
 */
using PointsLib;
using System;
using System.Runtime.Serialization;

namespace PointsLib.Targets.ProcessTargetCommands
{
    [DataContract]
    [ProcessTargetCommandTargetType("Square")]
    public class ProecesSquareTargetSegmentByLocalStandardDeviation : IProcessTargetCommand, IDeepCloneable<IProcessTargetCommand>
    {

        /// <summary>
        /// The fields carry DataMember names, so serialisation uses those names and deserialisation
        /// sets the fields without the setters' checks.
        /// </summary>
        [DataMember(Name = "LocalMultiplierTollerance")]
        double _local_multipler_tollerance;

        [DataMember(Name = "MinNumberOfNeighbours")]
        int _min_number_of_points;

        [DataMember(Name = "SerachRadius")]
        double _serach_radius;

        public double LocalMultiplierTollerance
        {
            get
            {
                return _local_multipler_tollerance;
            }
            set
            {
                if (value <= 0.0)
                {
                    throw new ArgumentOutOfRangeException("value", Localisation.locals.VALUE_MUST_BE_GREATER_THAN_ZERO);
                }
                _local_multipler_tollerance = value;
            }
        }

        public int MinNumberOfNeighbours
        {
            get
            {
                return _min_number_of_points;
            }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value", Localisation.locals.MINIMUM_NEIGHBOURS_MUST_BE_GREATER_THAN_ZERO);
                }
                _min_number_of_points = value;
            }
        }

        public double SearchRadius
        {
            get
            {
                return _serach_radius;
            }
            set
            {
                if (value <= 0.0)
                {
                    throw new ArgumentOutOfRangeException("value", Localisation.locals.RADIUS_MUST_BE_GREATER_THAN_ZERO);
                }
                _serach_radius = value;
            }
        }

        public ProecesSquareTargetSegmentByLocalStandardDeviation()
        {

        }

        /// <summary>
        /// Assigns through the properties in order, so the first invalid argument throws
        /// ArgumentOutOfRangeException and the values after it stay at zero.
        /// </summary>
        public ProecesSquareTargetSegmentByLocalStandardDeviation(double local_muliplier_tolerance, int min_number_of_neighbours, double search_radius)
        {
            LocalMultiplierTollerance = local_muliplier_tolerance;
            MinNumberOfNeighbours = min_number_of_neighbours;
            SearchRadius = search_radius;
        }

        public Action<Target> CreateTargetProcessingAction()
        {
            // The lambda captures this command, so the three values are read when the action runs;
            // a change made after creation still applies.
            Action<Target> action = (t) =>
            {
                // Only an exact SquareTarget passes; other types, including subclasses, cause a
                // TargetException.
                if(t.GetType() != typeof(SquareTarget))
                {
                    throw new TargetException("Target type must be square");
                }

                ((SquareTarget)t).SegmentByLocalStandardDeviation(LocalMultiplierTollerance, MinNumberOfNeighbours, SearchRadius);
            };
            return action;
        }

        /// <summary>
        /// Copies the fields directly, bypassing the setters, so the clone matches even when the
        /// values are still at zero.
        /// </summary>
        public IProcessTargetCommand DeepClone()
        {
            return new ProecesSquareTargetSegmentByLocalStandardDeviation()
            {
                _local_multipler_tollerance = this._local_multipler_tollerance,
                _min_number_of_points = this._min_number_of_points,
                _serach_radius = this._serach_radius,
            };
        }
    }
}
