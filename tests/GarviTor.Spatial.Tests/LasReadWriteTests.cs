using GarviTor.Spatial;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.LASZFiles;
using laszip.net;
using MathNet.Numerics.LinearAlgebra;
using Xunit;

namespace GarviTor.Spatial.Tests
{
	public sealed class LasReadWriteTests : IDisposable
	{
		private readonly string m_Folder = Directory.CreateTempSubdirectory("garvitor-las-").FullName;

		public void Dispose() => Directory.Delete(m_Folder, true);

		private static List<PointCloudPoint> SmallCloud() => new()
		{
			new PointCloudPoint(1000.125, 2000.5, 10.25, 100, 2, 0, 1.5, new ushort[] { 65535, 0, 0 }),
			new PointCloudPoint(1001.0, 2001.75, 11.0, 200, 2, 0, 2.5, new ushort[] { 0, 65535, 0 }),
			new PointCloudPoint(1002.5, 2002.0, 12.5, 300, 6, 0, 3.5, new ushort[] { 0, 0, 65535 }),
		};

		private static laszip_header Header(byte minor, byte format) => new laszip_header
		{
			version_major = 1,
			version_minor = minor,
			point_data_format = format,
			x_scale_factor = 0.001, y_scale_factor = 0.001, z_scale_factor = 0.001,
			x_offset = 1000, y_offset = 2000, z_offset = 0,
		};

		private string WriteSmallLas(string name, byte minor, byte format)
		{
			var path = Path.Combine(m_Folder, name);
			Assert.True(LASZFileReadWrite.WriteLASZFile(path, SmallCloud(), Header(minor, format), out var error), error);
			return path;
		}

		[Fact]
		public void WrittenCloudReadsBackIntoPointCloudDataAndTransforms()
		{
			var path = WriteSmallLas("small.las", 2, 3);

			var reader = new AllDataPointReader();
			Assert.True(LASZFileReadWrite.ReadLASZFile(path, reader, out var header, out var error), error);
			Assert.Equal(3, reader.Count);
			Assert.Equal(3, LASZFileReadWrite.GetNumberOfPoints(header));
			PointCloudData cloud = reader.Points;
			Assert.Equal(new[] { 1000.125, 1001.0, 1002.5 }, cloud.XValues);
			Assert.Equal(new[] { 2000.5, 2001.75, 2002.0 }, cloud.YValues);
			Assert.Equal(new[] { 10.25, 11.0, 12.5 }, cloud.ZValues);
			Assert.Equal(new[] { 1.5, 2.5, 3.5 }, cloud.GpsTime);
			Assert.Equal(new ushort[] { 100, 200, 300 }, cloud.Intensity);
			Assert.Equal(new byte[] { 2, 2, 6 }, cloud.Classifications);
			Assert.Equal(new ushort[] { 0, 65535, 0 }, cloud.RGB[1]);
			Assert.Equal(1000.125, header.min_x, 6);
			Assert.Equal(12.5, header.max_z, 6);

			// Quarter turn about Z, then a shift of (10, -20, 5).
			var transform = Matrix<double>.Build.DenseOfArray(new double[,]
			{
				{ 0, -1, 0, 10 },
				{ 1, 0, 0, -20 },
				{ 0, 0, 1, 5 },
				{ 0, 0, 0, 1 },
			});
			var transformedPath = Path.Combine(m_Folder, "transformed.las");
			Assert.True(LASZFileReadWrite.ReadTransformAndWritePointsToLASZFile(path, transformedPath, transform, out error), error);

			Assert.True(LASZFileReadWrite.ReadLASZFile(transformedPath, out List<PointCloudPoint> points, out _, out error), error);
			Assert.Equal(3, points.Count);
			Assert.Equal(-2000.5 + 10, points[0].X, 6);
			Assert.Equal(1000.125 - 20, points[0].Y, 6);
			Assert.Equal(10.25 + 5, points[0].Z, 6);
			Assert.Equal(-2002.0 + 10, points[2].X, 6);
			Assert.Equal(3.5, points[2].GpsTime);
			Assert.Equal(new ushort[] { 0, 0, 65535 }, points[2].RGB);
			Assert.Equal((ushort)300, points[2].Intensity);
		}

		[Fact]
		public void SortedSubsetIsCopiedWithModifiedColourIntoColourFormat()
		{
			// LAS 1.4, point format 6 has no colour; the colour write moves it to format 7.
			var path = WriteSmallLas("small14.las", 4, 6);
			var outPath = Path.Combine(m_Folder, "subset.las");

			Assert.True(LASZFileReadWrite.ReadAndWriteSortedPointsToLASZFile(path, outPath, new List<int> { 0, 2 },
				(i, p) => { p.rgb[0] = (ushort)(i + 7); return p; }, true, out var error), error);

			var reader = new AllDataPointReader();
			Assert.True(LASZFileReadWrite.ReadLASZFile(outPath, reader, out var header, out error), error);
			Assert.Equal(7, header.point_data_format);
			Assert.Equal(2, reader.Count);
			Assert.Equal(new[] { 1000.125, 1002.5 }, reader.Points.XValues);
			Assert.Equal(new ushort[] { 7, 9 }, reader.Points.RGB.Select(x => x[0]).ToArray());
			Assert.Equal(new[] { 1.5, 3.5 }, reader.Points.GpsTime);
			Assert.Equal(new byte[] { 2, 6 }, reader.Points.Classifications);
		}

		[Fact]
		public void CleanedCloudIsWrittenInItsOrderWithAddedPoints()
		{
			var path = WriteSmallLas("small.las", 2, 3);
			var reader = new AllDataPointReader();
			Assert.True(LASZFileReadWrite.ReadLASZFile(path, reader, out _, out var error), error);
			var cloud = reader.Points;

			// Reclassify the last point, then add an interpolated point after the file's points.
			cloud.Classifications[2] = 7;
			cloud.ResizeArrays(4);
			cloud.XValues[3] = 1003.0;
			cloud.YValues[3] = 2003.0;
			cloud.ZValues[3] = 13.0;
			cloud.GpsTime[3] = 4.5;
			cloud.Classifications[3] = 1;
			var extents = ThreeDRange.Create(cloud.XValues, cloud.YValues, cloud.ZValues);

			var outPath = Path.Combine(m_Folder, "cleaned.las");
			error = string.Empty;
			Assert.True(LASZFileReadWrite.ReadWriteReclassifyPointsToLASZFile(path, outPath, cloud, extents, new[] { 2, 0 }, new[] { 3 }, ref error), error);

			Assert.True(LASZFileReadWrite.ReadLASZFile(outPath, out List<PointCloudPoint> points, out _, out error), error);
			Assert.Equal(new[] { 1002.5, 1000.125, 1003.0 }, points.Select(p => Math.Round(p.X, 6)));
			Assert.Equal(new byte[] { 7, 2, 1 }, points.Select(p => p.Classification));
			Assert.Equal(new[] { 3.5, 1.5, 4.5 }, points.Select(p => p.GpsTime));
			Assert.Equal(new ushort[] { 0, 0, 65535 }, points[0].RGB);
			Assert.Equal(new ushort[] { 0, 0, 0 }, points[2].RGB);
		}

		[Fact]
		public void IndexBeyondTheFileIsReported()
		{
			var path = WriteSmallLas("small.las", 2, 1);
			Assert.False(LASZFileReadWrite.ReadAndWriteSortedPointsToLASZFile(path, Path.Combine(m_Folder, "out.las"), new List<int> { 1, 5 }, out var error));
			Assert.Contains("5", error);
		}

		/// <summary>LAZ is refused and the reader and writer report laszip's error (the LAZ path).</summary>
		[Fact]
		public void LazIsRefusedWithLaszipsError()
		{
			var lasPath = WriteSmallLas("small.las", 2, 3);

			Assert.False(LASZFileReadWrite.WriteLASZFile(Path.Combine(m_Folder, "small.laz"), SmallCloud(), Header(2, 3), out var writeError));
			Assert.Contains("LAZ", writeError);

			// A compressed file marks its point format with bit 7.
			var lazPath = Path.Combine(m_Folder, "compressed.laz");
			var bytes = File.ReadAllBytes(lasPath);
			bytes[104] |= 0x80;
			File.WriteAllBytes(lazPath, bytes);
			Assert.False(LASZFileReadWrite.ReadLASZFile(lazPath, new AllDataPointReader(), out _, out var readError));
			Assert.Contains("LAZ", readError);
			Assert.False(LASZFileReadWrite.IsValidLasFile(lazPath, out _));
		}
	}
}
