/*
 * Least-squares fitting of planes and circles to 3D points using Media3D vectors. LeastSquarePlane
 * and LeastSquarePlaneGeometric both first search for three non-collinear points; the first then
 * solves linear normal equations in a local frame, while the second refines plane coefficients a,
 * b, c, d by Gauss-Newton iteration on absolute point-to-plane distances. LeastSquareCircle2D
 * projects the points into a frame built from a plane normal by GetWcs2PcsMatrix and
 * ComputeAxesFromZ, fits an algebraic circle and maps the center back. All three fits call Solve,
 * a Gauss-Jordan solver with complete pivoting; the first two report residuals through an optional
 * ErrorStats, the geometric one through ref outputs.
 */
using System;
using System.Linq;
using System.Windows.Media.Media3D;

namespace GarroDex.Presentation.EightAxis
{
    public class Fit
    {
        /// <summary>
        /// Returns false with fewer than three points or when no three points are non-collinear. On
        /// success it fills plane and replaces each element of the caller's pointBuffer with its
        /// transformed coordinates, so callers needing the original points must pass a copy.
        /// </summary>
        public static bool LeastSquarePlane(Vector3D[] pointBuffer, ref Plane plane, ErrorStats errorStats)
        {
            int pointCount = pointBuffer.Length;
            if (pointCount < 3)
            {
                return false;
            }

            Vector3D pNormalVector = new Vector3D();
            Vector3D[] pVecs = new Vector3D[3];
            pVecs[0] = pointBuffer[0];

            bool isDone = false;
            // Finds the first point that differs from point 0, then the first later point that
            // makes a non-degenerate triangle with both; the normal of that triangle later fixes
            // the sign of the fitted normal.
            for (int i = 1; i < pointCount; i++)
            {
                if (!pointBuffer[i].Equals(pVecs[0]))
                { // Different points
                    pVecs[1] = pointBuffer[i];
                    for (int j = i + 1; j < pointCount; j++)
                    {
                        var v1 = pVecs[1] - pVecs[0];
                        var v2 = pointBuffer[j] - pVecs[0];
                        v1.Normalize();
                        v2.Normalize();
                        var vecPerpen = Vector3D.CrossProduct(v1, v2);
                        // The cross product of two unit vectors has length equal to the sine of
                        // the angle between them, so 0.001 rejects directions closer than about
                        // 0.057 degrees.
                        if (vecPerpen.Length > 0.001)
                        {
                            pVecs[2] = pointBuffer[j];
                            pNormalVector = vecPerpen;
                            pNormalVector.Normalize();
                            isDone = true;
                            break;
                        }
                    }

                    if (isDone)
                    {
                        break;
                    }
                }
            }

            if (!isDone)
            {
                return false;
            }

            var plane1 = new Mat4();

            // A Mat4 is built from the three chosen points and replaced by its inverse, and its
            // origin is moved 10 units along Z before the points are transformed into it.
            plane1.From3Points(pVecs[0], pVecs[1], pVecs[2]);
            plane1 = new Mat4(plane1.InverseTransformMatrix());           
            plane1.Origin.Z += 10.0;

            for (int i = 0; i < pointCount; i++)
            {
                pointBuffer[i] = plane1.Transform(pointBuffer[i], false);
            }

            double[][] sumMtx = new double[3][];
            sumMtx[0] = new double[3];
            sumMtx[1] = new double[3];
            sumMtx[2] = new double[3];
            double[] sumRVector = new double[] { 0, 0, 0 };
            // Accumulates the normal equations Σ p·pᵀ · v = -Σ p, which minimise Σ (v·p + 1)²,
            // i.e. fit the plane v·p = -1. That form cannot describe a plane through the origin of
            // the frame the points are in.
            for (int i = 0; i < pointCount; i++)
            {
                sumMtx[0][0] += pointBuffer[i].X * pointBuffer[i].X;
                sumMtx[0][1] += pointBuffer[i].X * pointBuffer[i].Y;
                sumMtx[0][2] += pointBuffer[i].X * pointBuffer[i].Z;
                sumMtx[1][1] += pointBuffer[i].Y * pointBuffer[i].Y;
                sumMtx[1][2] += pointBuffer[i].Y * pointBuffer[i].Z;
                sumMtx[2][2] += pointBuffer[i].Z * pointBuffer[i].Z;
                sumRVector[0] += -pointBuffer[i].X;
                sumRVector[1] += -pointBuffer[i].Y;
                sumRVector[2] += -pointBuffer[i].Z;
            }

            // The moment matrix is symmetric, so only the upper triangle is summed and then
            // mirrored.
            sumMtx[1][0] = sumMtx[0][1];
            sumMtx[2][0] = sumMtx[0][2];
            sumMtx[2][1] = sumMtx[1][2];
            // sumRVector holds the negated coordinate sums, so this is the centroid: points
            // (0,0,1), (2,0,1) and (1,3,1) give (1, 1, 1).
            plane.PointOnThePlane = new Vector3D(-sumRVector[0] / pointCount, -sumRVector[1] / pointCount, -sumRVector[2] / pointCount);

            double[] res = new double[3];
            // The Boolean result is not checked; on a singular system res keeps its zeros.
            Fit.Solve(sumMtx, sumRVector, res, 3);
            var vec = new Vector3D(res[0], res[1], res[2]);
            vec.Normalize();
            // The fitted direction has no inherent sign, so it is flipped to point the same way as
            // the initial triangle normal expressed in the same frame.
            if (Vector3D.DotProduct(plane1.Transform(pNormalVector, true), vec) < 0)
            {
                plane.Normal = vec * -1.0;
            }
            else
            {
                plane.Normal = vec;
            }

            if (errorStats != null)
            {
                // Signed distances are taken from the centroid along the unit normal, in the local
                // frame, before the plane is mapped back.
                foreach (var point in pointBuffer)
                {
                    var diff = point - plane.PointOnThePlane;
                    var dist = Vector3D.DotProduct(plane.Normal, diff);
                    errorStats.AddError(dist);
                }
            }

            // Maps the normal as a direction and the point as a position back into the caller's
            // coordinates.
            plane1 = plane1.InverseTransformMatrix();           
            plane.Normal = plane1.Transform(plane.Normal, true);
            plane.PointOnThePlane = plane1.Transform(plane.PointOnThePlane, false);
            return true;
        }

        /// <summary>
        /// Returns false with fewer than three points. center is a ref so it is zeroed on entry,
        /// and radius is 0.0 whenever false is returned.
        /// </summary>
        public static bool LeastSquareCircle2D(Vector3D[] points, Plane plane, ErrorStats stats, ref Vector3D center, out double radius)
        {
            center.Y = center.Z = center.X = 0.0;
            radius = 0.0;
            int numberOfPoints = points.Length;

            if (numberOfPoints < 3)
            {
                return false;
            }

            // Two matrices for the same normal: one into the plane frame, one back out of it.
            var matWcs2Pcs = Fit.GetWcs2PcsMatrix(plane.Normal);
            var matPcs2Wcs = Fit.GetPcs2WcsMatrix(plane.Normal);

            // Only the Z of the plane point in the plane frame is used, as the common height every
            // point is flattened to.
            var plane_pVec = matWcs2Pcs.Transform2(plane.PointOnThePlane);

            var pCoords = new Vector3D[numberOfPoints];
            for (int i = 0; i < numberOfPoints; i++)
            {
                pCoords[i] = matWcs2Pcs.Transform2(points[i]);
                // Forcing a shared Z projects each point onto the plane, so the fit below only
                // uses X and Y.
                pCoords[i].Z = plane_pVec.Z;
            }

            double sumx = 0.0, sumx2 = 0.0, sumx3 = 0.0;
            double sumy = 0.0, sumy2 = 0.0, sumy3 = 0.0;
            double sumxy = 0.0, sumxy2 = 0.0, sumx2y = 0.0;

            for (int i = 0; i < numberOfPoints; i++)
            {
                sumx += pCoords[i].X;
                sumx2 += pCoords[i].X * pCoords[i].X;
                sumx3 += pCoords[i].X * pCoords[i].X * pCoords[i].X;
                sumy += pCoords[i].Y;
                sumy2 += pCoords[i].Y * pCoords[i].Y;
                sumy3 += pCoords[i].Y * pCoords[i].Y * pCoords[i].Y;
                sumxy += pCoords[i].X * pCoords[i].Y;
                sumxy2 += pCoords[i].X * pCoords[i].Y * pCoords[i].Y;
                sumx2y += pCoords[i].X * pCoords[i].X * pCoords[i].Y;
            }

            var fangMatrix = new double[3][];
            fangMatrix[0] = new double[3];
            fangMatrix[1] = new double[3];
            fangMatrix[2] = new double[3];
            var lambdaVector = new double[3];

            // Normal equations for the circle x² + y² + Dx + Ey + F = 0, minimising Σ (x² + y² +
            // Dx + Ey + F)² over D, E and F.
            fangMatrix[0][0] = sumx2;
            fangMatrix[0][1] = sumxy;
            fangMatrix[0][2] = sumx;
            fangMatrix[1][0] = sumxy;
            fangMatrix[1][1] = sumy2;
            fangMatrix[1][2] = sumy;
            fangMatrix[2][0] = sumx;
            fangMatrix[2][1] = sumy;
            fangMatrix[2][2] = numberOfPoints;

            lambdaVector[0] = -sumx3 - sumxy2;
            lambdaVector[1] = -sumx2y - sumy3;
            lambdaVector[2] = -sumx2 - sumy2;

            var reVector = new double[3];
            Fit.Solve(fangMatrix, lambdaVector, reVector, 3);

            var D = reVector[0];
            var E = reVector[1];
            var F = reVector[2];

            // Completing the square gives center (-D/2, -E/2) and radius ½·√(D² + E² - 4F). For
            // points on the circle of radius 1 around (1, 0): x² + y² - 2x = 0, so D = -2, E = 0,
            // F = 0, giving radius ½·√4 = 1 and center (1, 0).
            radius = 0.5 * Math.Sqrt(D * D + E * E - 4 * F);
            center = new Vector3D(-reVector[0] / 2.0, -reVector[1] / 2.0, 0);
            if (stats != null)
            {
                for (int i = 0; i < numberOfPoints; i++)
                {
                    // The error is in-plane distance to the center minus radius: positive outside
                    // the circle, negative inside.
                    var diff = center - pCoords[i];
                    diff.Z = 0;
                    double error = diff.Length - radius;  
                    stats.AddError(error);
                }
            }

            // The center gets the plane height back before being mapped into world coordinates.
            center.Z = plane_pVec.Z;
            center = matPcs2Wcs.Transform2(center);

            return true;
        }

        /// <summary>
        /// Builds a right-handed X and Y for a given Z; wVecZAxis is not normalised here, so
        /// callers normalise it first.
        /// </summary>
        public static void ComputeAxesFromZ(Vector3D wVecZAxis, ref Vector3D wVecXAxis, ref Vector3D wVecYAxis)
        {
            Vector3D v1 = Vector3D.CrossProduct(wVecZAxis, new Vector3D(1, 0, 0));
            Vector3D v2 = Vector3D.CrossProduct(wVecZAxis, new Vector3D(0, 1, 0));
            // Crossing with the world axis least parallel to Z gives the longer and
            // better-conditioned vector. For Z = (0,0,1) both have length 1, the tie picks v1 =
            // (0,1,0), then X = Y × Z = (1,0,0) and Y = Z × X = (0,1,0).
            if (v1.Length >= v2.Length)
            {
                wVecYAxis = v1;
            }
            else
            {
                wVecYAxis = v2;
            }

            wVecXAxis = Vector3D.CrossProduct(wVecYAxis, wVecZAxis);
            // Recomputing Y from Z and X makes the three axes mutually perpendicular even when the
            // chosen seed was not.
            wVecYAxis = Vector3D.CrossProduct(wVecZAxis, wVecXAxis);
            wVecXAxis.Normalize();
            wVecYAxis.Normalize();
        }
        
        /// <summary>
        /// The rows of the returned matrix are the plane frame's X, Y and Z axes built from the
        /// given normal.
        /// </summary>
        public static Mat3 GetWcs2PcsMatrix(Vector3D pVec)
        {
            Vector3D zAxis = pVec;
            zAxis.Normalize();
            Vector3D xAxis = new Vector3D();
            Vector3D yAxis = new Vector3D();
            Fit.ComputeAxesFromZ(zAxis, ref xAxis, ref yAxis);

            Mat3 retFangMatrix = new Mat3();

            retFangMatrix.SetRow(0, xAxis);
            retFangMatrix.SetRow(1, yAxis);
            retFangMatrix.SetRow(2, zAxis);
            return retFangMatrix;
        }

        /// <summary>
        /// Builds the same axes as GetWcs2PcsMatrix in a Mat4, inverts it and takes the inverse's
        /// axes as rows, giving the matrix used to return from the plane frame.
        /// </summary>
        public static Mat3 GetPcs2WcsMatrix(Vector3D pVec)
        {
            var inverseCsys = new Mat4();
            Vector3D zAxis = pVec;
            zAxis.Normalize();
            Vector3D xAxis = new Vector3D();
            Vector3D yAxis = new Vector3D();
            Fit.ComputeAxesFromZ(zAxis, ref xAxis, ref yAxis);
            inverseCsys.zAxis = zAxis;
            inverseCsys.yAxis = yAxis;
            inverseCsys.xAxis = xAxis;

            var csys = inverseCsys.InverseTransformMatrix();

            Mat3 retFangMatrix = new Mat3();

            retFangMatrix.SetRow(0, csys.xAxis);
            retFangMatrix.SetRow(1, csys.yAxis);
            retFangMatrix.SetRow(2, csys.zAxis);
            return retFangMatrix;
        }

        /// <summary>
        /// Solves a·x = b for an n×n system by Gauss-Jordan elimination with complete pivoting,
        /// writing x into answer. Returns false without touching answer when the largest remaining
        /// pivot falls below 1e-25. Example with n = 1, a = [[2]], b = [4]: the pivot is 2, the b
        /// slot becomes 4/2 = 2, and answer[0] = 2.
        /// </summary>
        public static bool Solve(double[][] a, double[] b, double[] answer, int n)
        {
            // Flat buffer of n + 1 rows of n entries: rows 0..n-1 hold the rows of a, row n holds
            // b.
            double[] reg_mtx = new double[(n + 1) * n];
            double p = 0;
            double g_pivot = 0;
            double temp = 0;
            double det_mtx = 1;
            double swapValue;
            double[] mul_vec = new double[n + 1];
            double[] row_mtx = new double[n];
            // p_index records column swaps and return_index records row swaps so the solution can
            // be placed back at the original variable positions.
            int[] p_index = new int[n + 1];
            int[] return_index = new int[n];
            int i;
            int g_count;
            int p_index_v = 0;
            int p_index_c = 0;
            int ssize = n + 1;
            for (i = 0; i < ssize; i++)
            {
                p_index[i] = i; /* Index Vector              */
            }

            for (i = 0; i < n; i++)
            {
                return_index[i] = i; /* Index Vector              */
            }

            for (i = 0; i < n; i++)
                for (g_count = 0; g_count < n; g_count++)
                {
                    reg_mtx[i * n + g_count] = a[i][g_count];
                }

            for (i = 0; i < n; i++)
            {
                reg_mtx[n * n + i] = b[i];
            }

            // Each pass searches the whole remaining submatrix for the entry of largest magnitude;
            // on ties the last one scanned wins.
            for (g_count = 0; g_count < n; g_count++)
            {
                g_pivot = 0.0;
                for (i = g_count; i < n; i++)
                {
                    for (int j = g_count; j < n; j++)
                    {
                        temp = Math.Abs(reg_mtx[j * n + i]);
                        if (g_pivot > temp)
                            continue;

                        g_pivot = temp;
                        p = reg_mtx[j * n + i];
                        p_index_c = i;
                        p_index_v = j;
                    }
                }

                if (g_pivot < 1.0e-25)
                {
                    return false;
                }

                det_mtx *= p;
                // Swaps the pivot into place by rows and then by columns; the column swap also
                // moves the entry in the b row.
                if (p_index_v != g_count)
                {
                    det_mtx = -det_mtx;
                    int swapIndex = return_index[p_index_v];
                    return_index[p_index_v] = return_index[g_count];
                    return_index[g_count] = swapIndex;
                    for (i = 0; i < n; i++)
                    {
                        swapValue = reg_mtx[p_index_v * n + i];
                        reg_mtx[p_index_v * n + i] = reg_mtx[g_count * n + i];
                        reg_mtx[g_count * n + i] = swapValue;
                    }
                }

                if (p_index_c != g_count)
                {
                    det_mtx = -det_mtx;
                    int swapIndex = p_index[p_index_c];
                    p_index[p_index_c] = p_index[g_count];
                    p_index[g_count] = swapIndex;
                    for (i = 0; i < ssize; i++)
                    {
                        swapValue = reg_mtx[i * n + p_index_c];
                        reg_mtx[i * n + p_index_c] = reg_mtx[i * n + g_count];
                        reg_mtx[i * n + g_count] = swapValue;
                    }
                }

                for (i = 0; i < n; i++)
                {
                    mul_vec[i] = reg_mtx[i * n + g_count];
                    row_mtx[i] = reg_mtx[g_count * n + i];
                }

                mul_vec[ssize - 1] = reg_mtx[(ssize - 1) * n + g_count];

                // The exchange step: every entry, b row included, loses its share of the pivot row
                // and column, then the pivot row, column and b entry are rescaled by the pivot and
                // the pivot becomes its reciprocal.
                for (i = 0; i < n; i++)
                {
                    for (int j = 0; j < ssize; j++)
                        reg_mtx[j * n + i] -= (row_mtx[i] * mul_vec[j] / p);
                }


                for (i = 0; i < n; i++)
                {
                    reg_mtx[g_count * n + i] = -row_mtx[i] / p;
                    reg_mtx[i * n + g_count] = mul_vec[i] / p;
                }

                reg_mtx[(ssize - 1) * n + g_count] = mul_vec[ssize - 1] / p;
                reg_mtx[g_count * n + g_count] = 1 / p;
            }

            // Column swaps only exchange indices below n, so p_index[n] stays n and only j = n
            // passes the test: the solution is read from the b row, entry i going to variable
            // return_index[i].
            for (i = 0; i < n; i++)
            {
                for (int j = 0; j < ssize; j++)
                {
                    if (p_index[j] != ssize - 1)
                    {
                        continue;
                    }

                    var index = return_index[i];
                    answer[index] = reg_mtx[j * n + i];
                }
            }
            return true;
        }

        /// <summary>
        /// Gauss-Newton fit of a·x + b·y + c·z + d = 0 minimising the sum of squared absolute
        /// distances. Returns false with fewer than three points or when all are collinear; the
        /// outputs then keep their input values.
        /// </summary>
        public static bool LeastSquarePlaneGeometric(Vector3D[] pointBuffer, ref Plane plane, ref double parameter, ref double maxError, ref double minError, ref double sigma, ref int maxErrorIndex, ref double sumOfSquares)
        {
            int num_points = pointBuffer.Length;
            if (num_points < 3)
                return false; /* Too few points */

            Vector3D pn = new Vector3D();
            Vector3D[] pv = new Vector3D[3];
            pv[0] = pointBuffer[0];
            bool done = false;
            // Same search for three non-collinear points as LeastSquarePlane, giving the starting
            // normal.
            for (int i1 = 1; i1 < num_points; i1 = i1 + 1)
            {
                if (!(pointBuffer[i1] == pv[0]))
                { /* different points */
                    pv[1] = pointBuffer[i1];
                    for (int j0 = i1 + 1; j0 < num_points; j0 = j0 + 1)
                    {
                        Vector3D d1 = pv[1] - pv[0];
                        Vector3D d2 = pointBuffer[j0] - pv[0];
                        d1.Normalize();
                        d2.Normalize();
                        Vector3D cp = Vector3D.CrossProduct(d1, d2);
                        if (cp.Length > 0.001)
                        {
                            pv[2] = pointBuffer[j0];
                            pn = cp;
                            pn.Normalize();
                            done = true;
                            break;
                        }
                    }

                    if (done)
                        break;
                }
            }

            if (!done)
                return false;

            int iter = 0;
            double diff_dvec = 1e+11;
            double diff_drvec = 1e+11;
            double[] rvec = new double[4];
            // The start plane passes through the first point: d = -n·p0 makes a·x + b·y + c·z + d
            // zero there.
            rvec[0] = pn.X; rvec[1] = pn.Y; rvec[2] = pn.Z; rvec[3] = Vector3D.DotProduct(-pn, pv[0]);
            // The sign of a is recorded so the loop can undo the flips of the otherwise
            // sign-ambiguous parameters.
            double signOfa = SignOf(rvec[0]);
            // Stops after 100 iterations, or once both the smallest d step and the smallest
            // largest-normal step seen so far fall to 1e-8 or below.
            while (iter < 100 && (Math.Abs(diff_dvec) > 0.00000001 || Math.Abs(diff_drvec) > 0.00000001))
            {
                iter = iter + 1;

                double[][] G = new double[num_points][];
                double[] b = new double[4];
                double[] h = new double[num_points];
                double[] deltavec = new double[4];
                double[][] Jtrans = new double[4][];
                double[][] JJ;
                for (int i = 0; i < num_points; i++)
                {
                    G[i] = new double[4];
                }

                for (int i = 0; i < 4; i++)
                {
                    Jtrans[i] = new double[num_points];
                }

                JJ = new double[4][];
                JJ[0] = new double[4];
                JJ[1] = new double[4];
                JJ[2] = new double[4];
                JJ[3] = new double[4];

                // Every point enters the Jacobian, including the three that define the start.
                for (int i = 0; i < num_points; i++)
                {
                    G[i][0] = LS_Plane_dRda(pointBuffer[i].X, pointBuffer[i].Y, pointBuffer[i].Z, rvec[0], rvec[1], rvec[2], rvec[3]);
                    G[i][1] = LS_Plane_dRdb(pointBuffer[i].X, pointBuffer[i].Y, pointBuffer[i].Z, rvec[0], rvec[1], rvec[2], rvec[3]);
                    G[i][2] = LS_Plane_dRdc(pointBuffer[i].X, pointBuffer[i].Y, pointBuffer[i].Z, rvec[0], rvec[1], rvec[2], rvec[3]);
                    G[i][3] = LS_Plane_dRdd(pointBuffer[i].X, pointBuffer[i].Y, pointBuffer[i].Z, rvec[0], rvec[1], rvec[2], rvec[3]);
                    // h holds the negated residuals, so solving (JᵀJ)·δ = Jᵀh gives the
                    // Gauss-Newton step.
                    h[i] = -(LS_Plane_Residual(pointBuffer[i].X, pointBuffer[i].Y, pointBuffer[i].Z, rvec[0], rvec[1], rvec[2], rvec[3], parameter));
                    for (int j = 0; j < 4; j++)
                    {
                        Jtrans[j][i] = G[i][j];
                    }
                }

                MatrixVectorMultiplication(Jtrans, 4, num_points, h, num_points, b);
                MatrixMultiplication(Jtrans, 4, num_points, G, num_points, 4, JJ);
                // The residual does not change when all four parameters are scaled, so JJ alone is
                // singular; adding the outer product of rvec fixes the scale and leaves the step
                // itself unchanged.
                for (int r = 0; r < 4; r++)
                    for (int c = 0; c < 4; c++)
                        JJ[r][c] += rvec[r] * rvec[c];
                Solve(JJ, b, deltavec, 4);
                double diff_dno = -1.0;
                double diff_dpo = 0;
                for (int k2 = 0; k2 < 4; k2 = k2 + 1)
                {
                    rvec[k2] = rvec[k2] + deltavec[k2];
                    if (k2 < 3)
                    {
                        // Takes the largest absolute normal step, so large negative normal steps
                        // also hold back convergence.
                        diff_dno = Math.Max(Math.Abs(deltavec[k2]), diff_dno);
                    }
                    else
                    {
                        diff_dpo = deltavec[k2];
                    }
                }

                // Negating all four parameters describes the same plane, so this keeps a on its
                // starting side.
                if (SignOf(rvec[0]) != signOfa)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        rvec[i] = -rvec[i];
                    }
                }

                // Both measures only ever decrease, because each takes the minimum with its
                // previous value.
                diff_dvec = Math.Min(Math.Abs(diff_dpo), diff_dvec);
                diff_drvec = Math.Min(diff_dno, diff_drvec);
            } // end of while

            // Residuals are absolute distances, so maxError, minError and sumOfSquares describe
            // non-negative values.
            maxError = double.MinValue;
            minError = double.MaxValue;
            maxErrorIndex = 0;
            double maxabserr = -1e+11;
            sumOfSquares = 0.0;
            double sumError = 0.0;
            plane.PointOnThePlane = new Vector3D();
            for (int k2 = 0; k2 < num_points; k2 = k2 + 1)
            {
                plane.PointOnThePlane += pointBuffer[k2];
                double currError = LS_Plane_Residual(pointBuffer[k2].X, pointBuffer[k2].Y, pointBuffer[k2].Z, rvec[0], rvec[1], rvec[2], rvec[3], parameter);

                maxError = Math.Max(maxError, currError);
                minError = Math.Min(minError, currError);
                if (Math.Abs(currError) > maxabserr)
                {
                    maxabserr = Math.Abs(currError);
                    maxErrorIndex = k2;
                }

                sumError += currError;
                sumOfSquares = sumOfSquares + currError * currError;
            }

            // Sample standard deviation, as in ErrorStats.GetSigma; num_points is at least 3 here,
            // so the divisor is never zero.
            sigma = Math.Sqrt(Math.Abs((sumOfSquares - sumError * sumError / (num_points)) / (num_points - 1)));
            plane.PointOnThePlane.X /= num_points;
            plane.PointOnThePlane.Y /= num_points;
            plane.PointOnThePlane.Z /= num_points;

            // The returned point is the centroid of the input points; parameter receives d for the
            // unnormalised normal (a, b, c).
            plane.Normal = new Vector3D(rvec[0], rvec[1], rvec[2]);
            plane.Normal.Normalize();
            parameter = rvec[3];
            return true;
        }

        static double LS_Plane_dRda(double xi, double yi, double zi, double a, double b, double c, double d)
        {
            // The a, b and c Jacobian entries share the sign factor and 1/|n| scale of dRdd,
            // multiplied by the matching point coordinate minus a correction proportional to that
            // parameter and the signed value.
            return SignOf(a * xi + b * yi + c * zi + d) / Math.Sqrt(a * a + b * b + c * c) * (xi - a * (a * xi + b * yi + c * zi + d) / Math.Pow(a * a + b * b + c * c, 1.5));
        }

        static double LS_Plane_dRdb(double xi, double yi, double zi, double a, double b, double c, double d)
        {
            return SignOf(a * xi + b * yi + c * zi + d) / Math.Sqrt(a * a + b * b + c * c) * (yi - b * (a * xi + b * yi + c * zi + d) / Math.Pow(a * a + b * b + c * c, 1.5));
        }

        static double LS_Plane_dRdc(double xi, double yi, double zi, double a, double b, double c, double d)
        {
            return SignOf(a * xi + b * yi + c * zi + d) / Math.Sqrt(a * a + b * b + c * c) * (zi - c * (a * xi + b * yi + c * zi + d) / Math.Pow(a * a + b * b + c * c, 1.5));
        }

        static double LS_Plane_dRdd(double xi, double yi, double zi, double a, double b, double c, double d)
        {
            // Derivative of the residual with respect to d: the sign of the signed value over the
            // length of (a, b, c).
            return SignOf(a * xi + b * yi + c * zi + d) / Math.Sqrt(a * a + b * b + c * c);
        }

        static double LS_Plane_Residual(double xi, double yi, double zi, double a, double b, double c, double d, double rprobe)
        {
            // Absolute distance of a point from the plane; rprobe does not enter the result.
            return Math.Abs(a * xi + b * yi + c * zi + d) / Math.Sqrt(a * a + b * b + c * c);   
        }
        /// <summary>
        /// Zero counts as positive, so a point on the plane gets sign +1.
        /// </summary>
        static double SignOf(double value)
        {
            if (value < 0)
                return -1.0;
            else
                return 1.0;
        }

        /// <summary>
        /// Computes result = A·V for an Am×An matrix. Returns false and leaves result untouched
        /// when An ≠ Vm, or when any size is 1 unless allow1D is set.
        /// </summary>
        static public bool MatrixVectorMultiplication(double[][] A, int Am, int An, double[] V, int Vm, double[] result, bool allow1D = false)
        {
            if (An != Vm || ((Am == 1 || An == 1 || Vm == 1) && allow1D == false))
                return false;
            for (int i = 0; i < Am; i++)
            {
                double r = 0;
                for (int j = 0; j < An; j++)
                    r += A[i][j] * V[j];
                result[i] = r;
            }
            return true;
        }
        /// <summary>
        /// Computes result = A·B for Am×An and Bm×Bn matrices, e.g. a 4×N transpose times an N×4
        /// Jacobian gives 4×4. The same size and 1D rules as MatrixVectorMultiplication apply.
        /// </summary>
        static public bool MatrixMultiplication(double[][] A, int Am, int An, double[][] B, int Bm, int Bn, double[][] result, bool allow1D = false)
        {
            if (An != Bm || ((Am == 1 || An == 1 || Bm == 1 || Bn == 1) && allow1D == false))
                return false;
            for (int i = 0; i < Am; i++)
                for (int j = 0; j < Bn; j++)
                {
                    double r = 0;
                    for (int k = 0; k < An; k++) r += A[i][k] * B[k][j];
                    result[i][j] = r;
                }
            return true;
        }
    }
}
