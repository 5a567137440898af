/*
 * Runs ICP3D with the z translation held fixed and checks that it is kept. Rigid builds a 4×4
 * homogeneous transform that turns about z and then translates. Move applies such a matrix to
 * coordinate arrays, giving the target cloud.
 */
using GarviTor.Spatial.ICP;
using GarviTor.Spatial.PCL;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Algorithms.Tests;

public class ICPTests
{
	private static Matrix<double> Rigid(double angleDegrees, double tx, double ty, double tz)
	{
		double a = angleDegrees * Math.PI / 180;
		return Matrix<double>.Build.DenseOfArray(new[,]
		{
			{ Math.Cos(a), -Math.Sin(a), 0, tx },
			{ Math.Sin(a), Math.Cos(a), 0, ty },
			{ 0, 0, 1, tz },
			{ 0, 0, 0, 1 }
		});
	}

	/// <summary>
	/// Applies the top three rows with w = 1; the bottom row is never read.
	/// </summary>
	private static (double[], double[], double[]) Move(Matrix<double> t, double[] x, double[] y, double[] z)
	{
		var ox = new double[x.Length]; var oy = new double[x.Length]; var oz = new double[x.Length];
		for (int i = 0; i < x.Length; i++)
		{
			ox[i] = t[0, 0] * x[i] + t[0, 1] * y[i] + t[0, 2] * z[i] + t[0, 3];
			oy[i] = t[1, 0] * x[i] + t[1, 1] * y[i] + t[1, 2] * z[i] + t[1, 3];
			oz[i] = t[2, 0] * x[i] + t[2, 1] * y[i] + t[2, 2] * z[i] + t[2, 3];
		}
		return (ox, oy, oz);
	}

	[Fact]
	public void ICP3DHoldsAnAxisConstrainedToNoMovement()
	{
		var (x, y, z) = TestClouds.Corner();
		// The inverse of a pure translation shifts the copy by −0.05 on each axis.
		var (cx, cy, cz) = Move(Rigid(0, 0.05, 0.05, 0.05).Inverse(), x, y, z);
		// A z translation constraint of 0 forbids any movement along z; FitnessEpsilon 0 leaves
		// the iteration limit to stop the run.
		var options = new ICPOptions { TranslationZConstraint = 0, MaxIterations = 100, FitnessEpsilon = 0 };

		Assert.True(DllWrapper.ICP3D(x, y, z, cx, cy, cz, options, out var results, false));

		// Free, ICP would move the points 0.05 up as well.
		Assert.Equal(0, results.Transformation[2, 3], 9);
		// The fixed z offset cannot be corrected, so a residual fitness stays.
		Assert.True(results.FitnessScore > 1e-4);
	}
}
