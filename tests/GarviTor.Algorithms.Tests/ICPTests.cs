using GarviTor.Spatial.ICP;
using GarviTor.Spatial.PCL;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Algorithms.Tests;

public class NormalsAndICPTests
{
	[Fact]
	public void NormalsOfAPlaneAreItsUnitNormalFacingTheOrigin()
	{
		var (x, y, z) = TestClouds.Plane(15, 0.1);

		Assert.True(DllWrapper.CalculateNormals(x, y, z, 10, out var nx, out var ny, out var nz, out var error), error);

		// The plane z = 0.1x + 0.2y + 1 has normal (0.1, 0.2, -1) facing the origin below it.
		double length = Math.Sqrt(0.01 + 0.04 + 1);
		for (int i = 0; i < x.Length; i++)
		{
			Assert.Equal(0.1 / length, nx[i], 6);
			Assert.Equal(0.2 / length, ny[i], 6);
			Assert.Equal(-1 / length, nz[i], 6);
		}
	}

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

	[Theory]
	[InlineData(EstimationType.ICP)]
	[InlineData(EstimationType.EstimationPointToPlane)]
	public void ICP3DRecoversAKnownRigidTransform(EstimationType estimation)
	{
		var (x, y, z) = TestClouds.Corner();
		var moved = Rigid(3, 0.05, -0.04, 0.03);
		var (cx, cy, cz) = Move(moved.Inverse(), x, y, z);
		var options = ICPOptions.CreateDefaultICPOptions(estimation);
		options.MaxIterations = 100;
		options.FitnessEpsilon = 0;

		Assert.True(DllWrapper.ICP3D(x, y, z, cx, cy, cz, options, out var results, false));

		Assert.True((results.Transformation - moved).Enumerate().All(v => Math.Abs(v) < 1e-3), results.Transformation.ToString());
		Assert.True(results.FitnessScore < 1e-6);
	}

	[Fact]
	public void ICP3DHoldsAnAxisConstrainedToNoMovement()
	{
		var (x, y, z) = TestClouds.Corner();
		var (cx, cy, cz) = Move(Rigid(0, 0.05, 0.05, 0.05).Inverse(), x, y, z);
		var options = new ICPOptions { TranslationZConstraint = 0, MaxIterations = 100, FitnessEpsilon = 0 };

		Assert.True(DllWrapper.ICP3D(x, y, z, cx, cy, cz, options, out var results, false));

		// Free, ICP would move the points 0.05 up as well.
		Assert.Equal(0, results.Transformation[2, 3], 9);
		Assert.True(results.FitnessScore > 1e-4);
	}

	[Fact]
	public void ICP3DFailsWhenNoPointsAreWithinTheCorrespondenceDistance()
	{
		var (x, y, z) = TestClouds.Corner();
		var (cx, cy, cz) = Move(Rigid(0, 10, 0, 0), x, y, z);

		Assert.False(DllWrapper.ICP3D(x, y, z, cx, cy, cz, new ICPOptions(), out _, false));
	}

	[Fact]
	public void ICPOptionsRejectAnInvalidConstraint()
	{
		var options = ICPOptions.CreateDefaultGeneralisedICP();
		options.RotationAroundZConstraint = -2;

		Assert.False(options.HasValidOptions(out var error));
		Assert.Contains("-2", error);
	}
}
