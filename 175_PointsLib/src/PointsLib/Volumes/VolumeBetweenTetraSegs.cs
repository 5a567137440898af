/*
 * Measures the volume between two tetrahedral-segment calculations by subtracting the inner result
 * from the outer one. The centre is used only in the description.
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
    internal class VolumeBetweenTetraSegs : IVolumeCalculationMethodology
    {
        internal I3DCoordinate centre;

        internal TertaheadralSegmentVolume outerCalc, innerCalc;

        /// <summary>
        /// For example, outer 10 and inner 4 give 6, and the result is negative whenever innerCalc
        /// exceeds outerCalc. Both calculations must be set, or a NullReferenceException is thrown.
        /// </summary>
        internal double ComputeVolume()
        {
            return outerCalc.ComputeVolume() - innerCalc.ComputeVolume();
        }

        internal string GetDescriptionString()
        {
            return $"EnclosedVolumeTetraheadralSegmentVolume with {centre.ToString()} as centre";
        }

        /// <summary>
        /// Computes the same difference directly instead of calling the internal method.
        /// </summary>
        double IVolumeCalculationMethodology.ComputeVolume()
        {
            return this.outerCalc.ComputeVolume() - this.innerCalc.ComputeVolume();
        }

        string IVolumeCalculationMethodology.GetDescriptionString()
        {
            return this.GetDescriptionString();
        }
    }
}
