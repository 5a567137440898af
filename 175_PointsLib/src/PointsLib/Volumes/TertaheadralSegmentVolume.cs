/*
 * A volume methodology built on a centre point and a triangulation. Through
 * IVolumeCalculationMethodology it reports its computed volume and a description that names the
 * centre.
 */
using System;
using MathsLib;
using PointsLib.Expressions;
using PointsLib.PlanarGeometry;
using Microsoft.FSharp.Core;
using System.Diagnostics.CodeAnalysis;
using PointsLib.Triangulations;
using PointsLib;
using PointsLib.Volumes;

namespace PointsLib.Volumes
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    internal partial class TertaheadralSegmentVolume : IVolumeCalculationMethodology
    {
        internal I3DCoordinate centre;

        internal ITriangulation<ITriangle> triangulation;

        internal string GetDescriptionString()
        {
            // centre.ToString() throws NullReferenceException if centre was never set.
            return $"TertaheadralSegmentVolume with {centre.ToString()} as centre";
        }

        /// <summary>
        /// this.ComputeVolume() binds to the class-level method, not to this explicit interface
        /// member, so the call does not recurse.
        /// </summary>
        double IVolumeCalculationMethodology.ComputeVolume()
        {
            var tertaheadralSegmentVolume = this; return tertaheadralSegmentVolume.ComputeVolume();
        }

        string IVolumeCalculationMethodology.GetDescriptionString()
        {
            return this.GetDescriptionString();
        }
    }
}
