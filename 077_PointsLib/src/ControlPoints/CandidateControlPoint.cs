using System;
using System.Linq;
using PointsLib.Localisation;

namespace PointsLib.ControlPoints
{
    /// <summary>
    /// A set of laser points thought to belong to one control point, which must hold at least one
    /// point.
    /// </summary>
    public class CandidateControlPoint
    {
        private I3DPointSet<ILaserPoint> _points;
        private I3DCoordinate _position;

        /// <summary>
        /// All the points that were within this control point
        /// </summary>
        public I3DPointSet<ILaserPoint> Points
        {
            get
            {
                return _points;
            }
        }

        /// <summary>
        /// The mean position of the points that make up this control point
        /// </summary>
        public I3DCoordinate Position
        {
            get
            {
                // The mean is worked out on first read and then kept, so later changes to the
                // point set are not reflected in it.
                if (_position == null)
                {
                    _position = CoordinateFactory.Create3DCartesian(Points.MeanX, Points.MeanY, Points.MeanZ);
                }

                return _position;
            }
        }

        /// <summary>
        /// Creates a new instance of the CandidateControlPoint class
        /// </summary>
        /// <param name="candidate_points">All the points that were within this controlpoint</param>
        /// <exception cref="ArgumentNullException"><paramref name="candidate_points"/> is null</exception>
        /// <exception cref="ControlPointException"><paramref name="candidate_points"/> cannot be empty</exception>
        public CandidateControlPoint(I3DPointSet<ILaserPoint> candidate_points)
        {
            if (candidate_points == null)
            {
                throw new ArgumentNullException("candidate_points");
            }

            // An empty set is refused here because the mean position of no points has no meaning.
            if(!candidate_points.Any())
            {
                throw new ControlPointException(locals.CANDIDATE_POINT_SET_EMPTY);
            }

            _points = candidate_points;
        }
    }
}
