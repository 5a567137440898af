using GarviTor.Spatial;
using GarviTor.Spatial.PointMatching;

namespace GarviTor.Algorithms.Tests;

public class PointMatchingTests
{
	private static readonly List<GeoXYZDataPoint> s_Reference = new()
	{
		new(0, 0, 0), new(12, 1, 0.5), new(5, 9, 1), new(-4, 6, 0.2), new(8, -7, 0), new(20, 15, 2)
	};

	/// <summary>
	/// Reference points 4, 0, 2, 5 and 1 turned 40 degrees and moved, with two strays between them.
	/// </summary>
	private static List<GeoXYZDataPoint> Comparison()
	{
		double a = 40 * Math.PI / 180;
		GeoXYZDataPoint Move(GeoXYZDataPoint p) => new(Math.Cos(a) * p.X - Math.Sin(a) * p.Y + 100, Math.Sin(a) * p.X + Math.Cos(a) * p.Y - 50, p.Z + 3);
		return new List<GeoXYZDataPoint>
		{
			Move(s_Reference[4]), new(130, 10, 0), Move(s_Reference[0]), Move(s_Reference[2]), new(90, -40, 7), Move(s_Reference[5]), Move(s_Reference[1])
		};
	}

	private static readonly (int, int)[] s_TruePairs = { (4, 0), (0, 2), (2, 3), (5, 5), (1, 6) };

	[Fact]
	public void PointMatchingPairsPointsByTheirShapeWhateverTheRotation()
	{
		var matcher = new PointMatching(s_Reference, Comparison(), PointMatching.DefaultMinimumControlPoints);

		Assert.True(matcher.MatchPoints(out var matchedReference, out var matchedComparison, out var firstReference, out var firstComparison,
			out var referenceIndices, out var comparisonIndices, out var firstReferenceIndices, out var firstComparisonIndices, out var error), error);

		Assert.Equal(s_TruePairs.OrderBy(p => p.Item1), referenceIndices.Zip(comparisonIndices).OrderBy(p => p.First));
		Assert.Equal(3, firstReferenceIndices.Count);
		Assert.Equal(firstReferenceIndices.Select(i => s_Reference[i]), firstReference);
		Assert.Equal(5, matchedComparison.Count);
	}

	[Fact]
	public void ControlPointMatchingFailsWhenTooFewPointsAgreeWithinTheThreshold()
	{
		var comparison = Comparison();
		var matcher = new ControlPointMatching(s_Reference, comparison, 3, 0.01);
		Assert.True(matcher.MatchPoints(CancellationToken.None, out _, out _, out _, out _, out var referenceIndices, out var comparisonIndices, out _, out _, out var error), error);
		Assert.Equal(5, referenceIndices.Count);

		// Stretched by 10%, no three points keep their distances within 1 cm.
		var stretched = comparison.Select(p => new GeoXYZDataPoint(p.X * 1.1, p.Y * 1.1, p.Z)).ToList();
		Assert.False(new ControlPointMatching(s_Reference, stretched, 3, 0.01).MatchPoints(CancellationToken.None, out _, out _, out _, out _, out _, out _, out _, out _, out error));
		Assert.Contains("at least 3", error);
	}

	[Fact]
	public void AlignedPointSetsRecoverTheMotionBetweenMatchedPoints()
	{
		var comparison = Comparison();
		var source = s_TruePairs.Select(p => comparison[p.Item2]).ToList();
		var target = s_TruePairs.Select(p => s_Reference[p.Item1]).ToList();
		var align = new AlignPointSets(target, source);
		string error = "";

		Assert.True(align.ComputeAlignmentTransformBetweenPointSets(ref error, true), error);

		Assert.True(align.UnalignedError > 50);
		Assert.True(align.AlignedError < 1e-9);
		Assert.Equal(-3, align.TransformationMatrix[2, 3], 9);
	}

	[Fact]
	public void AnglesBetweenPointsAreBearingsClockwiseFromY()
	{
		Assert.Equal(new[] { 0.0, 90.0, -90.0 }, PointMatching.AnglesBetweenPoints(new[] { new GeoXYZDataPoint(0, 2, 0), new GeoXYZDataPoint(3, 0, 0), new GeoXYZDataPoint(-1, 0, 0) }));
	}
}
