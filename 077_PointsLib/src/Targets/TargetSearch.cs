using System;
using System.Collections.Generic;
using System.Linq;

using MathsLib;
using PointsLib.DataStructures;
using Utilities;
using static PointsLib.Localisation.locals;

namespace PointsLib.Targets
{
    /// <summary>
    /// Finds target positions in a scan overview by thinning candidate points around the estimated
    /// positions and inferring a common offset. DetectedTargets throws until a search sets the
    /// result as valid.
    /// </summary>
    public class TargetSearch
    {
        private I3DPointSet<ILaserPoint>            _overview;
        private IEnumerable<I3DCoordinate>        _estimates;

        private I3DPointSet<ILaserPoint>            _possibles;
        private IEnumerable<I3DCoordinate>        _detected;

        private bool                                _is_vaild;

        public I3DPointSet<ILaserPoint>       Possibles { get { return _possibles; } }
        public I3DPointSet<ILaserPoint>       Overview { get { return _overview; } }

        public IEnumerable<I3DCoordinate>          EstimatedTargets { get { return _estimates; } }
        public IEnumerable<I3DCoordinate>          DetectedTargets { get { if(!IsVaild) { throw new TargetException(NO_VALID_RESULT_HAS_BEEN_DETERMINED); } else { return _detected; } } }

        public bool                                 IsVaild { get { return _is_vaild; } }

        public TargetSearch(I3DPointSet<ILaserPoint> overview, IEnumerable<I3DCoordinate> estimated_positions)
        {
            if (overview == null) { throw new ArgumentNullException("overview"); }
            if (estimated_positions == null) { throw new ArgumentNullException("estimated_positions"); }

            _overview = overview;
            // Possibles starts as the whole overview, and every search resets to it first.
            _possibles = PointSet3DFactory.CreatePointSet(Overview);
            _estimates = estimated_positions;

            _is_vaild = false;
        }

        /// <summary>
        /// Eludes points that have a reflectance value less than threshold
        /// </summary>
        /// <param name="threshold">The threshold of reflectance</param>
        public void ThinByReflectance(double threshold)
        {
            if (_possibles.Any())
            {
                _possibles = PointSet3DFactory.CreatePointSet(Possibles.Where(rc => rc.Reflectance > threshold));
            }
        }

        /// <summary>
        /// Eludes points that are not within radius of one of the estimated points.
        /// </summary>
        /// <param name="radius">The threshold of radius</param> 
        public void ThinByRadius(double radius)
        {
            if (_possibles.Any())
            {
                // A point is kept when its distance to the nearest estimate is within radius.
                // Throws if there are no estimates and some points remain.
                _possibles = PointSet3DFactory.CreatePointSet(_possibles
                    .Where(pt => EstimatedTargets
                        .Min(et => et.AddVector(-1.0 * ((I3DCoordinate)pt).AsVector3d()).R) <= radius));
            }
        }

        /// <summary>
        /// Eludes points that are not within the specified distance 
        /// </summary>
        /// <param name="range">The range in which to retain likely points.</param> 
        public void ThinByRange(double range)
        {
            if (_possibles.Any())
            {
                // Compares only radial ranges, not full positions.
                _possibles = PointSet3DFactory.CreatePointSet(_possibles.Where(pt => EstimatedTargets.Min(et => Math.Abs(et.R - ((I3DCoordinate)pt).R)) <= range));
            }
        }

        /// <summary>
        /// Eludes any points whose polar angles are not a similar enough of the estimated.
        /// </summary>
        /// <param name="angle">The threshold angle.</param>
        public void ThinByPolarAngles(Angle angle)
        {
            if (_possibles.Any())
            {
                // Phi and theta are each checked against their own nearest estimate, which may be
                // two different estimates.
                _possibles = PointSet3DFactory.CreatePointSet(_possibles.Where(pt => EstimatedTargets.Min(et => Math.Abs(et.Phi - ((I3DCoordinate)pt).Phi)) <= angle && EstimatedTargets.Min(et => Math.Abs(et.Theta - ((I3DCoordinate)pt).Theta)) <= angle));
            }
        }
// Centre Finding Algorithms

        /// <summary>
        /// Finds the estimated targets whilst allowing for a rotational discrepancy.
        /// </summary>
        /// <remarks>
        /// The computation relies on finding the minimum distance between the each point and an estimated target point.
        /// The angles between the points and estimates is taken and the average angle defines the rotational discrepancy.
        /// </remarks>
        /// <param name="reflectance_theshold"></param>
        /// <param name="search_arc"></param>
        /// <param name="range_window"></param> 
        public void FindTargetsPhiByMean(double reflectance_theshold, Angle search_arc, double range_window)
        {
            ResetPossiblePoints();
            ThinByReflectance(reflectance_theshold);
            ThinByRange(range_window);
            ThinByPolarAngles(search_arc);

            // The mean signed phi gap to the nearest estimate is used as the rotation.
            // Average throws if no possibles remain.
            Angle dPhi = Possibles.Average(pt => SignedPhiGap((I3DCoordinate)pt));
            Console.WriteLine("dPhi: " + dPhi.ToString());
            
            // no length checking
            if (Math.Abs(dPhi) <= search_arc)
            {
                // set is_valid
                _is_vaild = true;

                _detected = EstimatedTargets
                    .Select(et => CoordinateFactory.Create3DSphericalPolar(et.R, et.Theta, et.Phi + dPhi));
            }
        }

        /// <summary>
        /// Finds the estimated targets whilst allowing for a rotational discrepancy/rotational discrepancy.
        /// </summary>
        /// <remarks>
        /// The computation relies on find the minumum distance between the each point and an estimated target point.
        /// The axis vectors are taken as the corresponding estimated point and actual point. The rotation more compesates the rotational
        /// discrepancy.
        /// </remarks>
        /// <param name="reflectance_theshold"></param>
        /// <param name="search_arc"></param>
        /// <param name="range_window"></param>
        public void FindTargetPolarAnglesViaMean(double reflectance_theshold, Angle search_arc, double range_window)
        {
            ResetPossiblePoints();
            ThinByReflectance(reflectance_theshold);
            ThinByRange(range_window);
            ThinByPolarAngles(search_arc);

            List<Quaternion> rots = new List<Quaternion>();
            foreach (ITargetPoint tp in Possibles)
            {
                // Pairs each point with the estimate at the smallest angle from it; an axis from
                // the cross product of parallel vectors has no direction.
                var estimated_position = EnumerableExtensionsMathsFSharp.MinElement(EstimatedTargets, pt => tp.AsVector3d().AngleBetween(pt.AsVector3d())).AsVector3d();

                Angle dAngle = estimated_position.AngleBetween(tp.AsVector3d());
                var rot_axis = (estimated_position.Cross(tp.AsVector3d())).Normalised;

                // no length checking
                if (dAngle <= search_arc)
                {
                    rots.Add(Quaternion.RotationQuaternion(rot_axis, dAngle));
                }
            }
            
        }

        /// <summary>
        /// Finds the estimated targets assuming each point has the same translation from the estimates.
        /// </summary>
        /// <remarks>
        /// The computation relies on finding the minimum distance between the each point and an estimated target point.
        /// The differences in x, y, z are then averaged.
        /// </remarks>
        /// <param name="reflectance_theshold"></param>
        /// <param name="search_radius"></param>
        public void FindTargetsTranslationViaMean(double reflectance_theshold, double search_radius)
        {
            FindTargetsTranslationViaMean(reflectance_theshold, search_radius, new Vector3d(0, 0, 0));
        }

        public void FindTargetsTranslationViaMean(double reflectance_theshold, double search_radius, Vector3d estimate)
        {
            var estimated_target_points = EstimatedTargets.Select(rc => rc.AddVector(estimate));

            ResetPossiblePoints();
            ThinByReflectance(reflectance_theshold);
            _possibles = PointSet3DFactory.CreatePointSet(_possibles
                .Where(pt => estimated_target_points
                    .Min(et => et.AddVector(-1.0 * ((I3DCoordinate)pt).AsVector3d()).R) <= search_radius));

            // The tree's K is the full candidate count, so every candidate within search_radius of
            // each shifted estimate counts. Example: two points at +0.1 and +0.3 in x give a
            // translation of 0.2.
            var tree = _possibles.SpatiallyPartionAtScale(0.001);
            int max_points = Possibles.Count();
            var translations = estimated_target_points.SelectMany(rc => tree
                .FindKNearestNeighboursToPointWithinD(rc, max_points, search_radius)
                .Select(rd => rd.AddVector(-1.0*rc.AsVector3d())));

            var translation = new Vector3d(
                translations.Average(cl => cl.X),
                translations.Average(cl => cl.Y),
                translations.Average(cl => cl.Z));
            
            // Detected positions are set even when validity fails; the translation is applied to
            // the shifted estimates.
            if (translation.Magnitude <= search_radius)
            {
                _is_vaild = true;
            }

            Console.WriteLine("Translation: \n" + translation.ToString());
            
            _detected = estimated_target_points.Select(rc => rc.AddVector(translation));
        }

        private double SignedPhiGap(I3DCoordinate pt)
        {
            var nearest = EnumerableExtensionsMathsFSharp.MinElement(EstimatedTargets, et => Math.Abs(et.Phi - pt.Phi));
            return pt.Phi - nearest.Phi;
        }

        /// <summary>
        /// Resets the Possible I3DPointSet.
        /// </summary>
        public void ResetPossiblePoints()
        {
            // Clears any previous result so an earlier search can't leave a stale valid state.
            _possibles = PointSet3DFactory.CreatePointSet(Overview);
            _detected = null;
            _is_vaild = false;
        }
    }
}
