/*
 * Builds small SQLite capture files holding a capabilities table of capability/data rows and an fs
 * table of names, and checks how the scanner type is chosen from them: the codec row, a version
 * row and the fs names together decide the type, and a capture without a recognised codec is
 * refused with an error message. Dispose clears the SQLite connection pools before deleting the
 * folder, since pooled connections can keep the database files open and make the delete fail.
 */
using System.Data.SQLite;
using GarviTor.DotGarviTorUtilities;
using GarviTor.Types;
using Xunit;

namespace GarviTor.Spatial.Tests
{
	public sealed class DotGarviTorScannerTypeTests : IDisposable
	{
		private readonly string m_Folder = Directory.CreateTempSubdirectory("garvitor-dgs-").FullName;

		public void Dispose()
		{
			SQLiteConnection.ClearAllPools();
			Directory.Delete(m_Folder, true);
		}

		private string CreateCapture(string name, (string Capability, string Data)[] capabilities, params string[] fsNames)
		{
			var path = Path.Combine(m_Folder, name);
			// The using declaration closes the connection when the method returns, before the
			// reader opens the file.
			using var connection = new SQLiteConnection("Data Source=" + path);
			connection.Open();
			var create = connection.CreateCommand();
			create.CommandText = "CREATE TABLE capabilities (capability TEXT, data TEXT); CREATE TABLE fs (name TEXT)";
			create.ExecuteNonQuery();
			// Values go in as parameters, so capability names and data need no quoting.
			foreach (var (capability, data) in capabilities)
			{
				var insert = connection.CreateCommand();
				insert.CommandText = "INSERT INTO capabilities VALUES (@capability, @data)";
				insert.Parameters.AddWithValue("@capability", capability);
				insert.Parameters.AddWithValue("@data", data);
				insert.ExecuteNonQuery();
			}
			foreach (var fsName in fsNames)
			{
				var insert = connection.CreateCommand();
				insert.CommandText = "INSERT INTO fs VALUES (@name)";
				insert.Parameters.AddWithValue("@name", fsName);
				insert.ExecuteNonQuery();
			}
			return path;
		}

		[Fact]
		public void CodecAndCaptureContentsGiveTheScannerType()
		{
			var orbis = CreateCapture("orbis.garvitor", new[] { ("ralnebex_codec", "revo3hesai_v1") });
			Assert.True(DGSReader.GetScannerType(orbis, out var type, out var error), error);
			Assert.Equal(ScannerType.Orbis, type);

			// A plain Revo codec with the ZRT row and both camera files is a Scout ZRT.
			var scout = CreateCapture("scout.garvitor", new[] { ("ralnebex_codec", "revo_v4"), ("zrt_version", "1") },
				"results_state_timing_info", "revo_camera_imu_v2");
			Assert.True(DGSReader.GetScannerType(scout, out type, out error), error);
			Assert.Equal(ScannerType.ScoutZRT, type);

			var revo = CreateCapture("revo.garvitor", new[] { ("ralnebex_codec", "revo_v4") });
			Assert.True(DGSReader.GetScannerType(revo, out type, out error), error);
			Assert.Equal(ScannerType.Revo, type);

			// No codec row at all.
			var unknown = CreateCapture("unknown.garvitor", new[] { ("other", "x") });
			Assert.False(DGSReader.GetScannerType(unknown, out _, out error));
			Assert.Contains("Cannot determine scanner type", error);
		}
	}
}
