using System;
using System.Linq;
using Microsoft.FSharp.Core;
using MathsLib;
using Utilities;


namespace PointsLib.Volumes
{
  [Serializable()]
  public partial class TrianglesToPlaneVolume : IVolumeCalculationMethodology
  {
    /// <summary>
    /// The reference plane that every triangle's volume is measured against.
    /// </summary>
    internal Maths.Plane plane;
    internal Triangulations.ITriangulation<Triangulations.ITriangle> triangulation;
    public string GetDescriptionString()
    {
      // The curried format takes two strings in order: the plane point, then the normal.
      FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("TrianglesToPlaneVolume with plane at %s, %s with normal "));
      return FSharpFunc<string, string>.InvokeFast<string>(format, plane.planePoint.ToString(), plane.normalisedNormal.ToString());
    }

    double IVolumeCalculationMethodology.ComputeVolume()
    {
      return this.ComputeVolume();
    }

    string IVolumeCalculationMethodology.GetDescriptionString()
    {
        return this.GetDescriptionString();
    }

    internal Double triVolume(Triangulations.ITriangle tri)
    {
      Func<I3DCoordinate, Tuple<I3DCoordinate, I3DCoordinate, Vector3d>> pointConvForm =
        (pi) => new Tuple<I3DCoordinate, I3DCoordinate, Vector3d>(pi, plane.planePoint, (pi - plane.planePoint)*plane.normalisedNormal);

      // Vertices are ordered by their absolute signed distance to the plane, so sorted[0] is the
      // vertex nearest the plane whatever side it is on. The lines below rely on exactly three
      // vertices.
      var sorted = tri.Vertices.Select(pi => new PointAssco(pi, pointConvForm(pi))).OrderBy(p => Math.Abs(p.nak)).ToArray(); // Array.sortBy compares on absolute values

      var nearest = sorted[0];
      var middle = sorted[1];
      var farthest = sorted[2];

      // The prism has the nearest vertex's height, and its base is the triangle's footprint on the
      // plane. The two tetrahedra add the wedge above that height.
      var prism = new TriangularPrism(nearest.pk, farthest.pk, middle.pk, nearest.ank); // base on the first two points, top on the third - uses height of point 1
      I3DCoordinate raisedFarthest = farthest.pk.AddVector(nearest.ank);   // these are on the plane since they have the same height as 1
      I3DCoordinate raisedMiddle = middle.pk.AddVector(nearest.ank);

      var topTetrahedron = new Teteraheadron(nearest.pj, middle.pj, farthest.pj, raisedFarthest);  // tetraheadron on the first point, and up to the top triangle of the prism
      var sideTetrahedron = new Teteraheadron(nearest.pj, middle.pj, raisedMiddle, raisedFarthest); // tetraheadron on the first point, and up to a side and top of the prism

      // Base area times the length of the vertical edge gives the prism volume. Because Area is
      // absolute, this term is never negative.
      return topTetrahedron.Volume + sideTetrahedron.Volume + prism.triBase.Area * prism.verticalEdge.Magnitude; //Area gives absolute
    }
  }
}
