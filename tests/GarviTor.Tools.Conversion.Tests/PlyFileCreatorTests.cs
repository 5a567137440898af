/*
 * Converts a generated 20-point LAS cloud to PLY through PLYFileCreatorProcessor, then reads the x
 * and gps_time vertex properties back. The values show which points were kept and that they
 * survived the conversion unchanged.
 */
using GarviTor.Spatial.PLYFiles;
using GarviTor.Tools.PLYFileCreator.Common;
using Xunit;

namespace GarviTor.Tools.Conversion.Tests;

// The PLY file creator tool (147) runs PLYFileCreatorProcessor.
public class PlyFileCreatorTests : IDisposable
{
    private readonly string m_Folder = Directory.CreateTempSubdirectory("ply").FullName;

    public void Dispose() => Directory.Delete(m_Folder, true);

    private static List<double> ReadVertices(string plyFile, string property)
    {
        using var stream = File.OpenRead(plyFile);
        var ply = new PlyFile(stream);
        var values = new List<double>();
        string error = string.Empty;
        // The property of the "vertex" element must be configured before ReadRequestedData fills
        // values; on failure, error becomes the assertion message.
        Assert.True(ply.ConfigureReadOfPropertiesFromElement("vertex", property, values, ref error), error);
        Assert.True(ply.ReadRequestedData(ref error), error);
        return values;
    }

    [Fact]
    public void ALasCloudIsWrittenAsPlyKeepingEveryNthPointAndReadsBack()
    {
        string las = LasFiles.WriteCloud(m_Folder, 20);
        string ply = Path.Combine(m_Folder, "cloud.ply");

        // Every third of 20 points: the header counts the 7 written, the last being point 18.
        Assert.True(new PLYFileCreatorProcessor(las, ply, false, null, 0.05, 150, 1000000, 3, null).Process(out string error), error);

        // Indices 0, 3, ..., 18 give seven points. The expectations take each point's x as 0.1
        // times its index and its gps_time as 1000 plus the index.
        var kept = Enumerable.Range(0, 20).Where(i => i % 3 == 0).ToList();
        Assert.Equal(kept.Select(i => i * 0.1), ReadVertices(ply, "x"), new ToleranceComparer(1e-6));
        Assert.Equal(kept.Select(i => 1000.0 + i), ReadVertices(ply, "gps_time"), new ToleranceComparer(1e-6));
    }

    private class ToleranceComparer(double tolerance) : IEqualityComparer<double>
    {
        public bool Equals(double a, double b) => Math.Abs(a - b) <= tolerance;
        /// <summary>
        /// A constant hash sends every pair on to Equals, so two values within tolerance are never
        /// split apart by differing hashes.
        /// </summary>
        public int GetHashCode(double value) => 0;
    }
}
