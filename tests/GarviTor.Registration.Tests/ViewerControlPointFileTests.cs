/*
 * Checks that the viewer control point file writes and reads numbers with dot decimals while the
 * current culture uses a comma decimal separator and a dot group separator. The test swaps the
 * thread's current culture, writes one named point and reads back a hand-written file, then
 * restores the culture in finally so later tests on the thread are unaffected.
 */
using System.Globalization;
using GarviTor.Connect.Viewer;
using GarviTor.Spatial;
using Xunit;

namespace GarviTor.Registration.Tests
{
	// The viewer control point text file (written by adjust to control and the point picker) keeps dot
	// decimals whatever the machine's regional settings.
	public sealed class ViewerControlPointFileTests : IDisposable
	{
		private readonly string m_Folder = Directory.CreateTempSubdirectory("garvitor-viewer-").FullName;

		public void Dispose() => Directory.Delete(m_Folder, true);

		[Fact]
		public void ControlPointsAreWrittenAndReadWithDotDecimalsUnderACommaDecimalCulture()
		{
			// Cloning the invariant culture gives a writable copy; with the separators swapped,
			// culture-sensitive formatting would print 1,500, and default parsing would take the
			// dot in 10.5 as a group separator.
			var commaCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
			commaCulture.NumberFormat.NumberDecimalSeparator = ",";
			commaCulture.NumberFormat.NumberGroupSeparator = ".";
			var culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = commaCulture;
			try
			{
				var written = Path.Combine(m_Folder, "written.gs-control");
				Assert.True(ViewerControlPointFile.WriteControlPointsToViewerFile(written,
					new List<GeoXYZDataPoint> { new GeoXYZDataPoint(1.5, -2.25, 3.125) }, new List<string> { "CP1" }, out var error), error);
				// The first line is left to a header, so the point is the second line, each
				// coordinate printed with three decimals.
				Assert.Equal("CP1 1.500 -2.250 3.125", File.ReadAllLines(written)[1]);

				var viewerFile = Path.Combine(m_Folder, "viewer.gs-control");
				File.WriteAllLines(viewerFile, new[] { "#Name x y z", "CP2 10.5 20.25 -0.75" });
				Assert.True(ViewerControlPointFile.ReadControlPointsFromViewerFile(viewerFile, out var names, out var points, out error), error);
				Assert.Equal("CP2", Assert.Single(names));
				Assert.Equal(10.5, points[0].X, 9);
				Assert.Equal(20.25, points[0].Y, 9);
				Assert.Equal(-0.75, points[0].Z, 9);
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}
	}
}
