using GarviTor.Spatial.PLYFiles;

namespace GarviTor.Algorithms.Tests;

public class PlyFileTests
{
	private static readonly List<string> s_Xyz = new() { "x", "y", "z" };

	/// <summary>
	/// Writes a file as the voxel maps do: parameter elements with their values, then a placeholder
	/// element whose values the writer streams after WriteData.
	/// </summary>
	private static string WriteVoxelStyleFile(bool listContents)
	{
		var path = Path.Combine(Path.GetTempPath(), $"ply-{Guid.NewGuid():N}.ply");
		var ply = new PlyFile();
		string error = null;
		Assert.True(ply.AddElementProperties("VoxelFirstEdges", s_Xyz, new List<double> { 1.5, -2.25, 3 }, ref error));
		Assert.True(ply.AddElementProperties("VoxelCounts", s_Xyz, new List<uint> { 2, 1, 2 }, ref error));
		Assert.True(ply.AddElementProperties("VoxelSize", "size", new List<double> { 0.5 }, ref error));
		Assert.True(listContents
			? ply.AddFalseListPropertyToElement<int>("VoxelContents", "indices", 4, typeof(uint), ref error)
			: ply.AddFalseElementProperties<byte>("VoxelContents", "populated", 4, ref error));
		using var writer = new BinaryWriter(new FileStream(path, FileMode.Create, FileAccess.Write));
		ply.WriteHeader(writer);
		Assert.True(ply.RemoveElement("VoxelContents", ref error));
		ply.WriteData(writer);
		for (int i = 0; i < 4; i++)
		{
			if (listContents)
			{
				writer.WriteDataType((uint)i);
				for (int j = 0; j < i; j++)
					writer.WriteDataType(10 * i + j);
			}
			else
				writer.WriteDataType((byte)(i % 2));
		}
		return path;
	}

	[Fact]
	public void AFileWrittenAsTheVoxelMapsWriteItReadsBack()
	{
		var path = WriteVoxelStyleFile(listContents: false);
		using var stream = File.OpenRead(path);
		var ply = new PlyFile(stream);
		Assert.Equal(string.Empty, ply.HeaderReadError);

		var edges = new List<double>();
		var counts = new List<uint>();
		var size = new List<double>();
		var contents = new List<byte>();
		var scanStart = new List<double>();
		string error = null;
		Assert.True(ply.ConfigureReadOfPropertiesFromElement("VoxelFirstEdges", s_Xyz, edges, out error));
		Assert.True(ply.ConfigureReadOfPropertiesFromElement("VoxelCounts", s_Xyz, counts, out error));
		Assert.True(ply.ConfigureReadOfPropertiesFromElement("VoxelSize", "size", size, ref error));
		Assert.True(ply.ConfigureReadOfPropertiesFromElement("VoxelContents", "populated", contents, ref error));
		// An element the file lacks is optional.
		Assert.True(ply.ConfigureReadOfPropertiesFromElement("ScanStart", "time", scanStart, ref error));
		Assert.True(ply.ReadRequestedData(ref error), error);

		Assert.Equal(new[] { 1.5, -2.25, 3 }, edges);
		Assert.Equal(new uint[] { 2, 1, 2 }, counts);
		Assert.Equal(new[] { 0.5 }, size);
		Assert.Equal(new byte[] { 0, 1, 0, 1 }, contents);
		Assert.Empty(scanStart);
	}

	[Fact]
	public void ReadingStopsAfterTheLastRequestedElementSoTheCallerReadsTheRest()
	{
		var path = WriteVoxelStyleFile(listContents: true);
		using var stream = File.OpenRead(path);
		var ply = new PlyFile(stream);
		var counts = new List<uint>();
		string error = null;
		Assert.True(ply.ConfigureReadOfPropertiesFromElement("VoxelCounts", s_Xyz, counts, out error));
		Assert.True(ply.ConfigureReadOfPropertiesFromElement("VoxelSize", "size", new List<double>(), ref error));
		using var reader = new BinaryReader(stream);

		Assert.True(ply.ReadRequestedData(reader, ref error), error);

		Assert.Equal(new uint[] { 2, 1, 2 }, counts);
		var lists = new List<List<int>>();
		for (int i = 0; i < 4; i++)
		{
			int n = Convert.ToInt32(reader.ReadDataType(typeof(uint)));
			lists.Add(Enumerable.Range(0, n).Select(_ => (int)reader.ReadDataType(typeof(int))).ToList());
		}
		Assert.Equal(new[] { 30, 31, 32 }, lists[3]);
		Assert.Equal(stream.Length, stream.Position);
	}

	[Fact]
	public void AFileThatIsNotPlyGivesAHeaderError()
	{
		using var stream = new MemoryStream(System.Text.Encoding.ASCII.GetBytes("LASF not a ply file"));

		Assert.NotEmpty(new PlyFile(stream).HeaderReadError);
	}

	[Fact]
	public void AMissingPropertyOfAnElementThatExistsIsAnError()
	{
		var path = WriteVoxelStyleFile(listContents: false);
		using var stream = File.OpenRead(path);
		string error = null;

		Assert.False(new PlyFile(stream).ConfigureReadOfPropertiesFromElement("VoxelCounts", "size", new List<uint>(), ref error));
		Assert.Contains("size", error);
	}
}
