/*
 * Holds the neighbour count, search radius and threshold for segmenting a square target by
 * normals, and builds an action that passes them to SquareTarget.SegmentByNormals. The properties
 * enforce these ranges: count above zero, radius above zero, threshold from 0 to 1 inclusive. The
 * parameterless constructor leaves all three at zero until they are set.
 */
using MathsFSharp;
using PointsLib;
using System;
using System.Runtime.Serialization;

namespace PointsLib.Targets.ProcessTargetCommands
{
    [DataContract]
    [ProcessTargetCommandTargetType("Square")]
    public class ProcessSquareTargetSegmentByNormals : IProcessTargetCommand, IDeepCloneable<IProcessTargetCommand>
    {

        /// <summary>
        /// DataMember sits on the fields, so deserialisation writes them directly and bypasses the
        /// property range checks.
        /// </summary>
        [DataMember(Name ="NumberOfNearestNeighbours")]
        int _number_of_nearest_neighbours;

        [DataMember(Name ="SearchRadius")]
        double _search_radius;

        [DataMember(Name ="Threshold")]
        double _threshold;

        public int NumberOfNearestNeighbours
        {
            get
            {
                return _number_of_nearest_neighbours;
            }
            set
            {
                if(value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value", Localisation.locals.VALUE_MUST_BE_GREATER_THAN_ZERO);
                }
                _number_of_nearest_neighbours = value;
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
                if(value <= 0.0)
                {
                    throw new ArgumentOutOfRangeException("value", Localisation.locals.RADIUS_MUST_BE_GREATER_THAN_ZERO);
                }
                _search_radius = value;
            }
        }
        public double Threshold
        {
            get
            {
                return _threshold;
            }
            set
            {
                if(value <0.0 || value > 1.0)
                {
                    throw new ArgumentOutOfRangeException("value", Localisation.locals.THRESHOLD_MUST_BE_BETWEEN_0_AND_1);
                }
                _threshold = value;
            }
        }
        public ProcessSquareTargetSegmentByNormals()
        {

        }

        /// <summary>
        /// Assigns through the properties so each value is range-checked. The first invalid value
        /// throws before any later one is set.
        /// </summary>
        public ProcessSquareTargetSegmentByNormals(int number_of_neighbours, double search_radius, double threshold)
        {
            NumberOfNearestNeighbours = number_of_neighbours;
            SearchRadius = search_radius;
            Threshold = threshold;
        }

        public Action<Target> CreateTargetProcessingAction()
        {
            // The action reads the properties when it runs, not when it is built, so later changes
            // to this command affect actions already created.
            Action<Target> action = (t) =>
            {
                // The type check is exact; a subclass of SquareTarget is rejected.
                if (t.GetType() != typeof(SquareTarget))
                {
                    throw new TargetException("Target type must be square");
                }

                ((SquareTarget)t).SegmentByNormals(NumberOfNearestNeighbours, SearchRadius, Threshold);
            };

            return action;
        }

        /// <summary>
        /// Copies the fields directly, skipping the setters, so an instance still at its zero
        /// defaults clones without throwing.
        /// </summary>
        public IProcessTargetCommand DeepClone()
        {
            return new ProcessSquareTargetSegmentByNormals()
            {
                _number_of_nearest_neighbours = this._number_of_nearest_neighbours,


                _search_radius = this._search_radius,


                _threshold = this._threshold,
            };
        }
    }
}
