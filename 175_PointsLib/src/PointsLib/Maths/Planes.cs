using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;

namespace PointsLib.Maths
{
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)7)]
    public static class Planes
    {
        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
		{
			1,
			1
		})]
        public static double distance(Plane plane, I3DCoordinate point)
        {
            global::MathsLib.Vector3d pointVector = point.AsVector3d();
            global::MathsLib.Vector3d planePointVector = plane.planePoint.AsVector3d();
            // The normal is normalised again here, so the result stays a true perpendicular
            // distance even if the stored normal is not unit length. Abs makes it independent of
            // which side the point lies on.
            return Math.Abs((pointVector - planePointVector).Dot(plane.normalisedNormal.Normalised));
        }

        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
		{
			1,
			1
		})]
        public static Line lineOfIntersection(Plane plane1, Plane plane2)
        {
            double normalsDot = plane1.normalisedNormal.Dot(plane2.normalisedNormal);
            // The cross product of the two normals lies in both planes and gives the direction of
            // their shared line.
            global::MathsLib.Vector3d direction = plane1.normalisedNormal.Cross(plane2.normalisedNormal).Normalised;
            // From plane1's point, the part of plane2's normal that lies in plane1 leads to plane2.
            I3DCoordinate basePoint = plane2.CrossingPoint(plane1.planePoint, plane2.normalisedNormal.PerpendicularProjection(plane1.normalisedNormal));
            I3DCoordinate linePoint = Lines.closestLinePointTo<I3DCoordinate>(new Line(basePoint, direction), basePoint);
            // A normal dot product near one in size means the normals are parallel. Unless within
            // 1E-09 of that, the line is returned.
            if (Math.Abs(normalsDot) < 1.0 - 1E-09)
            {
                return new Line(linePoint, direction);
            }
            throw new ArgumentException("Planes are parallel");
        }
    }
}
