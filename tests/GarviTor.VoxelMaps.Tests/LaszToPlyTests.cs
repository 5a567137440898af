using System.Text;
using GarviTor.LASZConversionUtilities;

namespace GarviTor.VoxelMaps.Tests;

/// <summary>
/// The LAS to PLY conversion (097) that the PLY file creator runs.
/// </summary>
public class LaszToPlyTests
{
	[Theory]
	[InlineData(1u, 10)]
	[InlineData(3u, 4)]
	public void SubsampledCloud_HeaderCountsTheVerticesWritten(uint subsample, int expectedVertices)
	{
		using var folder = new TestFolder();
		var points = TestClouds.Block(0.5, 1.5, 0, 0, 0, 0, 0.1).Take(10).ToList();
		points.ForEach(p => p.RGB = new ushort[] { 1, 2, 3 });
		var las = TestClouds.Write(folder.File("cloud.las"), points);
		var ply = folder.File("cloud.ply");

		Assert.True(new LASZToPLYConversion(las, ply, subsample).CreatePLYFromLASZ(out string error), error);

		var bytes = File.ReadAllBytes(ply);
		var text = Encoding.ASCII.GetString(bytes);
		int headerLength = text.IndexOf("end_header\n", StringComparison.Ordinal) + "end_header\n".Length;
		Assert.Contains($"element vertex {expectedVertices}\n", text[..headerLength]);
		// x, y, z, intensity, source id, user data, time, red, green, blue, alpha, classification.
		const int recordLength = 8 * 3 + 2 + 2 + 1 + 8 + 2 * 4 + 1;
		Assert.Equal(headerLength + expectedVertices * recordLength, bytes.Length);
		Assert.Equal(0.5 + 0.1 * subsample, BitConverter.ToDouble(bytes, headerLength + recordLength), 3);
	}
}
