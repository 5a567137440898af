/*
 * Holds the minimum neighbour count, search radius and partition scale for segmenting any target
 * by neighbours, and builds an action that forwards them to Target.SegmentByNeighbours. The
 * setters require a count of at least 1 and a radius and scale above zero. The parameterless
 * constructor leaves all three at zero until they are assigned.
 */
using MathsFSharp;
using PointsLib;
using System;
using System.Runtime.Serialization;

namespace PointsLib.Targets.ProcessTargetCommands
{
    [DataContract]
    [ProcessTargetCommandTargetType("General")]
    public class ProcessTargetSegmentByNeighbours : IProcessTargetCommand, IDeepCloneable<IProcessTargetCommand>
    {
        /// <summary>
        /// These fields are serialised under the DataMember names, and deserialisation fills them
        /// without passing through the property checks.
        /// </summary>
        [DataMember(Name = "MinimumNumberOfNeighbours")]
        int _minimum_number_of_neighbours;

        [DataMember(Name = "SearchRadius")]
        double _search_radius;

        [DataMember(Name = "PartitionScale")]
        double _partition_scale;

        public int MinimumNumberOfNeighbours
        {
            get
            {
                return _minimum_number_of_neighbours;
            }
            set
            {
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException("value",Localisation.locals.MINIMUM_NEIGHBOURS_MUST_BE_GREATER_THAN_ZERO);
                }
                _minimum_number_of_neighbours = value;
            }
        }

        public double SearchRadius
        {
            get
            {
                return _search_radius;
            }
            set
            {
                if(value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value", Localisation.locals.RADIUS_MUST_BE_GREATER_THAN_ZERO);
                }
                _search_radius = value;
            }
        }

        public double PartitionScale
        {
            get
            {
                return _partition_scale;
            }
            set
            {
                if(value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value", Localisation.locals.VALUE_MUST_BE_GREATER_THAN_ZERO);
                }
                _partition_scale = value;
            }
        }

        public ProcessTargetSegmentByNeighbours()
        {

        }

        /// <summary>
        /// Each value goes through its property setter, so an out-of-range argument throws
        /// ArgumentOutOfRangeException and the values after it are left at zero.
        /// </summary>
        public ProcessTargetSegmentByNeighbours(int minimum_number_of_neighbours, double search_radius, double partition_scale)
        {
            MinimumNumberOfNeighbours = minimum_number_of_neighbours;
            SearchRadius = search_radius;
            PartitionScale = partition_scale;
        }

        public Action<Target> CreateTargetProcessingAction()
        {
            // The lambda captures this command, so the three values are read each time the action
            // runs, not when it is created.
            Action<Target> action = (t) =>
            {
                t.SegmentByNeighbours(MinimumNumberOfNeighbours, SearchRadius,PartitionScale);
            };
            return action;
        }

        /// <summary>
        /// Copies the fields directly rather than through the setters, so a command still at its
        /// zero defaults can be cloned without throwing.
        /// </summary>
        public IProcessTargetCommand DeepClone()
        {
            return new ProcessTargetSegmentByNeighbours()
            {
                _minimum_number_of_neighbours = this._minimum_number_of_neighbours,
                _partition_scale = this._partition_scale,
                _search_radius = this._search_radius,
            };
        }
    }
}
