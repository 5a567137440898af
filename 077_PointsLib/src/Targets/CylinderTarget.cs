/*
 * Treats a control point as a cylinder target. It reads radius, height, facing and axis from the
 * cylinder shape data of its time association, measured relative to the direction from the scanner
 * to the true position. SegmentByNormals scores each point by how well its local surface normal
 * matches a direction pointing straight out from the cylinder's axis. That score is weighted by
 * the point's distance from the axis. Points whose score exceeds a threshold are then partitioned
 * off. Setting the calculated axis updates the angles of the calculated shape data, so the
 * calculated facing must already be set.
 */
using MathsLib;

using PointsLib.ControlPoints.ShapeData;
using PointsLib.ControlPoints.TimeAssociation;
using PointsLib.DataStructures;
using PointsLib.Maths;

using System;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib.Targets
{
    public class CylinderTarget : Target
    {
        private Vector3d _true_facing;
        private Vector3d _true_axis;

        private Vector3d _calculated_facing;
        private Vector3d _calculated_axis;

        private double _radius;
        private double _height;


        /// <summary>
        /// Vector from the scanner position to the true target position; the facing and axis
        /// vectors are expressed relative to it.
        /// </summary>
        private Vector3d scannerDirection { get; set; }

        private Vector3d trueFacing
        {
            get { return _true_facing; }
        }
        private Vector3d trueAxis
        {
            get { return _true_axis; }
        }

        private Vector3d calculatedFacing
        {
            get { return _calculated_facing; }
            set { _calculated_facing = value; }
        }
        /// <summary>
        /// Setting the axis calls updateAngles on the calculated shape data. If calculatedFacing is
        /// still null, the setter throws, although the field has already been assigned.
        /// </summary>
        [ApplicationDevelopmentAttribute("Axis angles update", "Computing the rotation oabout facing angle requires both the faing and the axis.  Facing must be set first if the axis is updated")]
        private Vector3d calculateAxis
        {
            get { return _calculated_axis; }
            set 
            {
                _calculated_axis = value;
                if (calculatedFacing is not null)
                {
                    ((CalculatedAxisFacingShapeData)TimeAssocation.CalculatedShapeData).updateAngles(trueFacing, value,scannerDirection);
                }
                else
                {
                    throw new InvalidOperationException("Axis update requires the facing to be calculated.  compute this.calculatedFacing befroe setting this.calculatedAxis");
                }
            }
        }


        private double radius
        {
            get { return _radius; }
        }
        private double height
        {
            get { return _height; }
        }

        public CylinderTarget(IControlPointTimeAssociation time_associtaion) : base(time_associtaion) 
        {
            // The check is on the exact type, so subclasses of CylinderShapeData are rejected too.
            if(typeof(CylinderShapeData)!=time_associtaion.TrueShapeData.GetType())
            {
                throw new ArgumentException("Time asscoation does not contian correcttly typed shape data");
            }

            scannerDirection = TimeAssocation.TruePosition.AsVector3d() - TimeAssocation.scannerPosition.AsVector3d();
            _radius = ((CylinderShapeData)TimeAssocation.TrueShapeData).Radius;
            _height = ((CylinderShapeData)TimeAssocation.TrueShapeData).Height;
            _true_facing = VectorAngleConversion.GetFacingVector((AxisFacingShapeData)TimeAssocation.TrueShapeData, scannerDirection);
            _true_axis = VectorAngleConversion.GetAxisVector((AxisFacingShapeData)TimeAssocation.TrueShapeData, scannerDirection);
            
        }

        public override void SegmentByNormals(int number_of_adajcents, double radius, double threshold)
        {
            // Builds a spatial index at scale 0.01 for the neighbour searches.
            var tree = Points.SpatiallyPartionAtScale(0.01);
            var metric = new Dictionary<I3DCoordinate, double>();

            foreach(var pt in Points)
            {
                var ns = PointSet3DFactory.CreatePointSet<I3DCoordinate>(tree.FindKNearestNeighboursToPointWithinD(pt, number_of_adajcents, radius));

                // Points with too few neighbours within radius get no score, so the partition
                // predicate treats them as false.
                if (ns.Count() >= number_of_adajcents)
                {
                    var r = pt.AddVector(-1*TimeAssocation.TruePosition.AsVector3d()).AsVector3d();
                    // Removes the part of r along the axis; the result points between the point
                    // and the axis (its sign flipped), and its magnitude is the distance from the
                    // axis.
                    var r_plane = (trueAxis.Normalised.Dot(r) * trueAxis.Normalised) - r;

                    // Absolute cosine between the fitted plane normal and that radial direction.
                    // It is near 1 where the neighbourhood looks like the curved wall.
                    var cs = Math.Abs(PlaneFitting.FitNormalToPoints(ns).Dot(r_plane.Normalised));
                    
                    var cw = CentreDistanceWeightingFunction(r_plane.Magnitude);

                    metric[pt] = cw * cs;
                }
            }

            partitionBy(rc => metric.ContainsKey(rc) && metric[rc] > threshold);
        }

        /// <summary>
        /// Full weight inside half the radius, a logistic fall-off from half the radius up to the
        /// radius, and zero beyond. For radius 2: distance 0.5 gives 1, distance 1.4 gives 1/(1+e⁰)
        /// = 0.5, and distance 2.5 gives 0.
        /// </summary>
        private double CentreDistanceWeightingFunction(double distance_from_centre)
        {
            if(distance_from_centre < (radius/2))
            {
                return 1;
            }
            else if(distance_from_centre < 2*radius/2)
            {
                return 1 / (1 + Math.Exp(10 * (distance_from_centre - 1.4)));
            }
            else
            {
                return 0;
            }
        }
    }
}
