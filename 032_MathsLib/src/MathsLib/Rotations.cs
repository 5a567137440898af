/*
 * Builds 3×3 rotation matrices. perpendicularRotation turns one direction onto another about their
 * cross product. rotation chains two such turns so that a first vector pair lines up, then a
 * second pair lines up without moving the first.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Core;

namespace MathsLib
{
    public static class Rotations
    {
        public static RealMatrix perpendicularRotation(Vector3d from, Vector3d goingto)
        {
            var vector = from.Cross(goingto);
            if (Math.Sqrt(vector.SqMagnitude) != 0)
            {
                var angle = from.AngleBetween(goingto);
                var matrix = RotationRealMatrix.ArbitraryAxisRotationMatrix(angle, vector);
                
                return matrix;

            }
            else if (from.XComponent * goingto.XComponent > 0 || from.YComponent * goingto.YComponent > 0 || from.ZComponent * goingto.ZComponent > 0)
            {
                // The cross product is zero and some component pair shares a sign, so the vectors
                // point the same way and nothing needs to turn.
                return new RealMatrix(realmatrix.NewMathNetNumericsMatrix(MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.DenseIdentity(3, 3)));
            }
            // Antiparallel: a half-turn about any axis perpendicular to from works, and crossing
            // from with the basis axis of its smallest component keeps that axis well away from
            // zero length.
            var min = new[] { Math.Abs(from.XComponent), Math.Abs(from.YComponent), Math.Abs(from.ZComponent) }.Min();
            if (min == Math.Abs(from.XComponent))
                return RotationRealMatrix.ArbitraryAxisRotationMatrix(new Angle(Math.PI), from.Cross(Vector3d.Xhat));
            if (min == Math.Abs(from.YComponent))
                return RotationRealMatrix.ArbitraryAxisRotationMatrix(new Angle(Math.PI), from.Cross(Vector3d.Yhat));
            return RotationRealMatrix.ArbitraryAxisRotationMatrix(new Angle(Math.PI), from.Cross(Vector3d.Zhat));

        }
        public static RealMatrix rotation(Vector3d firstfrom, Vector3d secondfrom, Vector3d firstto, Vector3d secondto)
        {
            RealMatrix rotationone;
            RealMatrix rotationtwo;
            rotationone = perpendicularRotation(firstfrom, firstto);
            var secondfrom1 = RealMatrixOps.multiplyVector3d(secondfrom, RealMatrixOps.tranpose(rotationone.matrix));
            // Only the parts perpendicular to firstto are aligned next; their cross product lies
            // along firstto, so the second turn keeps firstto fixed.
            var from2parallel = secondfrom1.Projection(firstto);
            var from2perpendicular = secondfrom1 - from2parallel;
            var to2parallel = secondto.Projection(firstto);
            var to2perpendicular = secondto - to2parallel;
            // Opposite perpendicular parts would send perpendicularRotation to an axis not tied to
            // firstto, so a half-turn about firstto is used instead.
            if (from2perpendicular.Cross(to2perpendicular).SqMagnitude == 0 && from2perpendicular.Dot(to2perpendicular) < 0)
                rotationtwo = RotationRealMatrix.ArbitraryAxisRotationMatrix(new Angle(Math.PI), firstto);
            else
                rotationtwo = perpendicularRotation(from2perpendicular, to2perpendicular);
            // Row vectors multiply on the left, so rotationone, applied first, is the left-hand factor.
            return new RealMatrix(RealMatrixOps.multiplyMatrix(rotationone.matrix, rotationtwo.matrix));
        }
        

       
    }
}
