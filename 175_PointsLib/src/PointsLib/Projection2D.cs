/*
 * Projects the 3D points of a data set onto a 2D plane, using one of several projection kinds held
 * in the F# union ProjectionType. Each instance keeps two dictionaries that map every 3D point to
 * its 2D image and back; the interface members read from these dictionaries, while TransformPoint
 * computes a fresh projection through projectPoint. projectPoint switches on the union tag, works
 * out two plane coordinates (three for perspective), and passes them to the caller's curried point
 * creator to build the TTwoD value. Projection2DFactory turns a .NET Func into that curried form
 * with FuncConvert.FromFunc and pairs it with the matching union case. The perspective case needs
 * perspectiveCombinedMatrix to be Some, and the equirectangular cases read the data set's angular
 * bounds each time they run.
 */
using MathsLib;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PointsLib.Maths;

namespace PointsLib
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class Projection2D<TTwoD, TThreeD> : IProjection<TTwoD, TThreeD>
        where TTwoD : I2DCoordinate
        where TThreeD: I3DCoordinate
    {
        /// <summary>
        /// Chooses the branch that projectPoint takes; the union case also carries the point
        /// creator and any parameters for that kind of projection.
        /// </summary>
        internal ProjectionType<TTwoD> projectionType;
        internal I3DPointSet<TThreeD> dataSet;
        /// <summary>
        /// Only the perspective branch reads this; if it is None when that branch runs,
        /// projectPoint throws.
        /// </summary>
        internal FSharpOption<RealMatrix> perspectiveCombinedMatrix;
        /// <summary>
        /// Forward map from each 3D point to its projected 2D point, read by Corresponding2DPoint.
        /// </summary>
        internal IDictionary<TThreeD, TTwoD> projectionInto2D;
        /// <summary>
        /// Reverse map from each 2D point to the 3D point it came from; its keys are also what
        /// enumeration yields.
        /// </summary>
        internal IDictionary<TTwoD, TThreeD> projectionFrom2D;
        internal FSharpOption<double> maxX;
        internal FSharpOption<double> minX;
        internal FSharpOption<double> maxY;
        internal FSharpOption<double> minY;
        internal FSharpOption<double> meanX;
        internal FSharpOption<double> meanY;
        internal FSharpOption<Angle> maxPhi;
        internal FSharpOption<Angle> minPhi;

        public ProjectionType<TTwoD> ProjectionType { get { return projectionType; } }

        /// <summary>
        /// Returns the stored reverse dictionary itself rather than a copy, so changes made by
        /// callers affect this projection.
        /// </summary>
        public IDictionary<TTwoD, TThreeD> TwoDProjection
        {
            get
            {
                return projectionFrom2D;
            }
        }

        /// <summary>
        /// Uses the dictionary indexer, so a 2D point that was not stored raises
        /// KeyNotFoundException instead of returning a default value.
        /// </summary>
        TThreeD IProjection<TTwoD, TThreeD>.Corresponding3DPoint(TTwoD point3d)
        {
            return projectionFrom2D[point3d];
        }

        TTwoD IProjection<TTwoD, TThreeD>.Corresponding2DPoint(TThreeD point2d)
        {
            return projectionInto2D[point2d];
        }

        /// <summary>
        /// Unlike the two lookup methods, this works for any 3D point, including points outside the
        /// data set, because it projects again instead of reading a dictionary.
        /// </summary>
        TTwoD IProjection<TTwoD, TThreeD>.TransformPoint(TThreeD point3d)
        {
            return projectPoint(point3d);
        }

        /// <summary>
        /// Yields the 2D keys of the reverse map in the dictionary's own order; the generic and
        /// non-generic enumerators give the same sequence.
        /// </summary>
        IEnumerator<TTwoD> IEnumerable<TTwoD>.GetEnumerator()
        {
            return projectionFrom2D.Select(pair => pair.Key).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return projectionFrom2D.Select(pair => pair.Key).GetEnumerator();
        }

        internal TTwoD projectPoint(TThreeD point)
        {
             
                ProjectionType<TTwoD> projection = projectionType;
                // Tag 0 and any tag not listed both fall into the XY branch.
                switch (projection.Tag)
                {
                    case 0:
                    // The three axis-aligned cases drop one coordinate: XY keeps (X, Y), XZ keeps
                    // (X, Z) and YZ keeps (Y, Z), in that order as the creator's two arguments.
                    default: return FSharpFunc<double, double>.InvokeFast<TTwoD>(((ProjectionType<TTwoD>.OrthographicXY)projection)._pointCreator, point.X, point.Y);
                    case 1: return FSharpFunc<double, double>.InvokeFast<TTwoD>(((ProjectionType<TTwoD>.OrthographicXZ)projection)._pointCreator, point.X, point.Z);
                    case 2: return FSharpFunc<double, double>.InvokeFast<TTwoD>(((ProjectionType<TTwoD>.OrthographicYZ)projection)._pointCreator, point.Y, point.Z);
                    case 3:
                        {
                            ProjectionType<TTwoD>.OrthographicCustom orthographicCustom = (ProjectionType<TTwoD>.OrthographicCustom)projection;
                            FSharpFunc<double, FSharpFunc<double, TTwoD>> pointCreator = orthographicCustom._pointCreator;
                            OrthographicCustomHelper helper = orthographicCustom._helper;
                            // The helper built from the plane gives a vector for the point, and
                            // only its first two entries are used as the 2D coordinates.
                            VectorNd planeCoordinates = helper.Solution((I3DCoordinate)(object)point);
                            return FSharpFunc<double, double>.InvokeFast<TTwoD>(pointCreator, planeCoordinates[0], planeCoordinates[1]);
                        }
                    case 4:
                        {
                            ProjectionType<TTwoD>.PerspectiveCustom perspectiveCustom = (ProjectionType<TTwoD>.PerspectiveCustom)projection;
                            FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, TTwoD>>> pointCreator = perspectiveCustom._pointCreator;
                            double[] homogeneous = new double[4]
                            {
                                point.X,
                                point.Y,
                                point.Z,
                                0.0
                            };
                            // Sets w to 1 so that the point (1, 2, 3) becomes [1, 2, 3, 1] and the
                            // matrix can apply translation as well as the linear part.
                            homogeneous[3] = 1.0;
                            double[] homogeneousPoint = homogeneous;
                            double[] transformedPoint;
                            FSharpOption<RealMatrix> combinedMatrix = perspectiveCombinedMatrix;
                            if (combinedMatrix != null)
                            {
                                RealMatrix realMatrix = combinedMatrix.Value;
                                // Multiplies the stored 4x4 matrix by the homogeneous column; the
                                // result has four entries, with the last one being the new w.
                                transformedPoint = realMatrix * homogeneousPoint;
                            }
                            else
                            {
                                throw new Exception("perspectiveCombinedMatrix is None");
                            }

                            double[] projected = transformedPoint;
                            // Perspective divide: if the product is [4, 6, z, 2], the creator gets
                            // x = 2, y = 3 and w = 2. The third entry is not used, and a w of 0
                            // yields infinite or NaN doubles rather than an exception.
                            return FSharpFunc<double, double>.InvokeFast<double, TTwoD>(pointCreator, projected[0] / projected[3], projected[1] / projected[3], projected[3]);
                        }
                    case 5:
                        {
                            ProjectionType<TTwoD>.Equirectangular equirectangular = (ProjectionType<TTwoD>.Equirectangular)projection;
                            FSharpFunc<double, FSharpFunc<double, TTwoD>> pointCreator = equirectangular._pointCreator;
                            // Combines each point's Phi and Theta with the data set's MinPhi and
                            // MinTheta through op_HatMinusHat, then takes InRadians; Phi goes to
                            // the first coordinate and Theta to the second.
                            return FSharpFunc<double, double>.InvokeFast<TTwoD>(pointCreator, Angle.op_HatMinusHat(point.Phi, dataSet.MinPhi).InRadians, Angle.op_HatMinusHat(point.Theta, dataSet.MinTheta).InRadians);
                        }
                    case 6:
                        {
                            ProjectionType<TTwoD>.ReverseEquirectangular reverseEquirectangular = (ProjectionType<TTwoD>.ReverseEquirectangular)projection;
                            FSharpFunc<double, FSharpFunc<double, TTwoD>> pointCreator = reverseEquirectangular._pointCreator;
                            // Mirrors the first axis: with MaxPhi at 3 rad and a point at 1 rad, x
                            // = 2, so the largest Phi maps to x = 0. Both values use
                            // InPositiveRadians, so they are compared in the same range.
                            return FSharpFunc<double, double>.InvokeFast<TTwoD>(pointCreator, dataSet.MaxPhi.InPositiveRadians - point.Phi.InPositiveRadians, Angle.op_HatMinusHat(point.Theta, dataSet.MinTheta).InRadians);
                        }
                    case 7:
                        {
                            ProjectionType<TTwoD>.Cylinder cylinder = (ProjectionType<TTwoD>.Cylinder)projection;
                            double radius = cylinder._radius;
                            I3DCoordinate pointOnAxis = cylinder._pointOnAxis;
                            FSharpFunc<double, FSharpFunc<double, TTwoD>> pointCreator = cylinder._pointCreator;
                            Vector3d normal = cylinder._normal;
                            Vector3d axisDirection = cylinder._axisDirection;
                            // Normalises both vectors so the dot products below are true lengths
                            // along the axis and the normal, whatever magnitudes the caller passed
                            // in.
                            Vector3d unitNormal = normal.Normalised;
                            Vector3d unitAxis = axisDirection.Normalised;
                            // Height along the cylinder: the signed length of the displacement
                            // from pointOnAxis that runs along the axis.
                            double alongAxis = CoordinateExtensionsFSharp.DisplacementToPoint(pointOnAxis, point).Dot(unitAxis);
                            double alongNormal = CoordinateExtensionsFSharp.DisplacementToPoint(pointOnAxis, point).Dot(unitNormal);
                            // The third frame direction is axis × normal, which completes a
                            // right-handed frame together with the normal for measuring the angle
                            // around the axis.
                            double alongCross = CoordinateExtensionsFSharp.DisplacementToPoint(pointOnAxis, point).Dot(unitAxis.Cross(unitNormal));

                            // Atan2 gives the angle from the normal in (-π, π]; for components
                            // cross = 1 and normal = 0 it gives π/2.
                            double angle = Math.Atan2(alongCross, alongNormal);
                            // Unrolls the surface: the second coordinate is arc length, so radius
                            // 2 at π/2 gives π. The radial distance from the axis is dropped.
                            return FSharpFunc<double, double>.InvokeFast<TTwoD>(pointCreator, alongAxis, radius * angle);
                        }
                }
            
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class Projection2DFactory
    {
        public static IProjection<TTwoD, TThreeD> CreateOrthographicXYProjection<TThreeD, TTwoD>(I3DPointSet<TThreeD> dataSet, Func<double, double, TTwoD> pointCreator) where TTwoD : I2DCoordinate where TThreeD: I3DCoordinate
        {
            // Curries the two-argument Func so that it fits the F# union case that projectPoint
            // invokes through InvokeFast.
            FSharpFunc<double, FSharpFunc<double, TTwoD>> curriedPointCreator = FuncConvert.FromFunc(pointCreator);
            return new Projection2D<TTwoD, TThreeD>(dataSet, ProjectionType<TTwoD>.NewOrthographicXY(curriedPointCreator));
        }

        public static IProjection<TTwoD, TThreeD> CreateOrthographicXZProjection<TThreeD, TTwoD>(I3DPointSet<TThreeD> dataSet, Func<double, double, TTwoD> pointCreator) where TTwoD : I2DCoordinate where TThreeD : I3DCoordinate
        {
            FSharpFunc<double, FSharpFunc<double, TTwoD>> curriedPointCreator = FuncConvert.FromFunc(pointCreator);
            return new Projection2D<TTwoD, TThreeD>(dataSet, ProjectionType<TTwoD>.NewOrthographicXZ(curriedPointCreator));
        }

        public static IProjection<TTwoD, TThreeD> CreateOrthographicYZProjection<TThreeD, TTwoD>(I3DPointSet<TThreeD> dataSet, Func<double, double, TTwoD> pointCreator) where TTwoD : I2DCoordinate where TThreeD : I3DCoordinate
        {
            FSharpFunc<double, FSharpFunc<double, TTwoD>> curriedPointCreator = FuncConvert.FromFunc(pointCreator);
            return new Projection2D<TTwoD, TThreeD>(dataSet, ProjectionType<TTwoD>.NewOrthographicYZ(curriedPointCreator));
        }

        /// <summary>
        /// The plane is wrapped in an OrthographicCustomHelper once, here, and projectPoint later
        /// asks that helper for each point's plane coordinates.
        /// </summary>
        public static IProjection<TTwoD, TThreeD> CreateCustomOrthographicProjection<TThreeD, TTwoD>(I3DPointSet<TThreeD> dataSet, Func<double, double, TTwoD> pointCreator, OrientedPlane plane) where TTwoD : I2DCoordinate where TThreeD : I3DCoordinate
        {
            FSharpFunc<double, FSharpFunc<double, TTwoD>> curriedPointCreator = FuncConvert.FromFunc(pointCreator);
            return new Projection2D<TTwoD, TThreeD>(dataSet, ProjectionType<TTwoD>.NewOrthographicCustom(curriedPointCreator, new OrthographicCustomHelper(plane)));
        }

        /// <summary>
        /// The creator takes three doubles (x, y and w after the divide), and both matrices go to
        /// Projection2D.createPerspectiveProjection instead of the constructor used by the other
        /// factories.
        /// </summary>
        public static IProjection<TTwoD, TThreeD> CreatePerspectiveProjection<TThreeD, TTwoD>(I3DPointSet<TThreeD> dataSet, Func<double, double, double, TTwoD> pointCreator, RealMatrix transfromationMatrix, RealMatrix persepctiveMatrix) where TTwoD : I2DCoordinate where TThreeD : I3DCoordinate
        {
            FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, TTwoD>>> curriedPointCreator = FuncConvert.FromFunc(pointCreator);
            return Projection2D.createPerspectiveProjection<TThreeD, TTwoD>(dataSet, curriedPointCreator, transfromationMatrix, persepctiveMatrix);
        }

        public static IProjection<TTwoD, TThreeD> CreateEquirectangularProjection<TThreeD, TTwoD>(I3DPointSet<TThreeD> dataSet, Func<double, double, TTwoD> pointCreator) where TTwoD : I2DCoordinate where TThreeD : I3DCoordinate
        {
            FSharpFunc<double, FSharpFunc<double, TTwoD>> curriedPointCreator = FuncConvert.FromFunc(pointCreator);
            return new Projection2D<TTwoD, TThreeD>(dataSet, ProjectionType<TTwoD>.NewEquirectangular(curriedPointCreator));
        }

        public static IProjection<TTwoD, TThreeD> CreateReverseEquirectangularProjection<TThreeD, TTwoD>(I3DPointSet<TThreeD> dataSet, Func<double, double, TTwoD> pointCreator) where TTwoD : I2DCoordinate where TThreeD : I3DCoordinate
        {
            FSharpFunc<double, FSharpFunc<double, TTwoD>> curriedPointCreator = FuncConvert.FromFunc(pointCreator);
            return new Projection2D<TTwoD, TThreeD>(dataSet, ProjectionType<TTwoD>.NewReverseEquirectangular(curriedPointCreator));
        }

        /// <summary>
        /// The normal sets where angle 0 lies around the axis, and pointOnAxis sets where height 0
        /// lies; both vectors are normalised when each point is projected, not here.
        /// </summary>
        public static IProjection<TTwoD, TThreeD> CreateCylinderProjection<TThreeD,TTwoD>(I3DPointSet<TThreeD> dataSet,Func<double, double,TTwoD>pointCreator,double radius,Vector3d axisDirection,I3DCoordinate pointOnAxis,Vector3d normal ) where TTwoD : I2DCoordinate where TThreeD : I3DCoordinate
        {
            FSharpFunc<double, FSharpFunc<double, TTwoD>> curriedPointCreator = FuncConvert.FromFunc(pointCreator);
            return new Projection2D<TTwoD, TThreeD>(dataSet, ProjectionType<TTwoD>.NewCylinder(curriedPointCreator, radius, axisDirection, pointOnAxis, normal));
        }

    }
}
