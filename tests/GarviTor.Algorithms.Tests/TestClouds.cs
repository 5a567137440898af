namespace GarviTor.Algorithms.Tests;

/// <summary>
/// Small clouds made for the tests.
/// </summary>
internal static class TestClouds
{
	/// <summary>
	/// A jittered grid on the plane z = 0.1 x + 0.2 y + 1 (or flat when tilt is false).
	/// </summary>
	public static (double[] x, double[] y, double[] z) Plane(int side, double spacing, bool tilt = true, int seed = 1)
	{
		var random = new Random(seed);
		var x = new List<double>(); var y = new List<double>(); var z = new List<double>();
		for (int i = 0; i < side; i++)
			for (int j = 0; j < side; j++)
			{
				double px = i * spacing + (random.NextDouble() - 0.5) * spacing * 0.2;
				double py = j * spacing + (random.NextDouble() - 0.5) * spacing * 0.2;
				x.Add(px); y.Add(py); z.Add(tilt ? 0.1 * px + 0.2 * py + 1 : 1);
			}
		return (x.ToArray(), y.ToArray(), z.ToArray());
	}

	/// <summary>
	/// Points on three faces of a box corner plus a bump, so a rigid motion is fixed by the shape.
	/// </summary>
	public static (double[] x, double[] y, double[] z) Corner(double spacing = 0.1)
	{
		var x = new List<double>(); var y = new List<double>(); var z = new List<double>();
		for (double a = 0; a <= 2; a += spacing)
			for (double b = 0; b <= 2; b += spacing)
			{
				x.Add(a); y.Add(b); z.Add(0.3 * Math.Exp(-((a - 1) * (a - 1) + (b - 0.5) * (b - 0.5)) * 4));
				x.Add(a); y.Add(0); z.Add(b);
				x.Add(0); y.Add(a); z.Add(b * 0.8);
			}
		return (x.ToArray(), y.ToArray(), z.ToArray());
	}
}
