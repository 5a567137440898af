/*
 * Writes a five-point LAS file, reads its point count before loading, then loads it with a skip
 * factor and checks which points and callback values come back. A second test loads a path that
 * does not exist and expects no points and an error message.
 */
using PointsLib;
using PointsLib.FileTypes;
using Xunit;

namespace GarviTor.Desktop.Tests;

/// <summary>
/// The camera calibrator's 3-D scan view loads its LAS cloud through PointData.
/// </summary>
public class PointDataTests
{
    [Fact]
    public void ScanFileIsCountedBeforeItLoadsAndKeepsEverySkipFactorthPoint()
    {
        Utilities.ProductTerminologies.CompanyShortName = "DesktopTests";
        Utilities.ProductTerminologies.SoftwareName = "Desktop Tests";
        var directory = Directory.CreateTempSubdirectory().FullName;
        try
        {
            var points = PointSetFactory.CreatePointSet(Enumerable.Range(0, 5)
                .Select(i => CoordinateFactory.Create3DCartesian(i, 2 * i, 0.5)));
            Assert.True(new PointFileWriter(directory).TryWrite(points, "scan.las", out string error), error);

            var path = Path.Combine(directory, "scan.las");
            // The calibrator chooses its skip factor from the count before it loads the scan.
            Assert.Equal(5, PointData.ReadNumberOfPointsInFile(path));
            var received = new List<ushort>();
            // A skip factor of 2 keeps points 0, 2 and 4, so X is 0, 2, 4 and Y is 0, 4, 8; the
            // callback receives 1, 2 and 3, one value per kept point.
            var loaded = PointData.LoadFromFile(path, 2, out error, received.Add);

            Assert.True(error == string.Empty, error);
            Assert.Equal(new[] { 0.0, 2.0, 4.0 }, loaded.Select(p => p.X));
            Assert.Equal(new[] { 0.0, 4.0, 8.0 }, loaded.Select(p => p.Y));
            Assert.Equal(new ushort[] { 1, 2, 3 }, received);
        }
        finally
        {
            Directory.Delete(directory, true);
        }
    }

    [Fact]
    public void MissingScanFileGivesNoPointsAndSaysWhy()
    {
        // A random file name under the temp folder that is never created.
        var loaded = PointData.LoadFromFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".las"), 1, out var error);

        Assert.Empty(loaded);
        Assert.Contains("Could not read point file", error);
    }
}
