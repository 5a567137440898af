using GarviTor.General.Logging;
using GarviTor.Tools.e57.Common;
using Xunit;

namespace GarviTor.Tools.Conversion.Tests;

// The E57 tool (164) runs E57Processor once its licence check has passed. The native E57 writer is a
// stand-in that cannot write E57, so the export reads the cloud and then stops where the writer opens.
public class E57ExportTests : IDisposable
{
    private readonly string m_Folder = Directory.CreateTempSubdirectory("e57").FullName;

    public void Dispose() => Directory.Delete(m_Folder, true);

    [Fact]
    public void ACloudIsReadAndTheExportStopsWhereTheE57WriterIsNotAvailable()
    {
        var settings = new E57ProcessorSettings
        {
            PointCloudFileInPath = LasFiles.WriteCloud(m_Folder, 20),
            E57FileOutPath = Path.Combine(m_Folder, "out", "cloud.e57"),
        };

        bool ok = new E57Processor(settings, new Logger("e57")).Process(out string error);

        Assert.False(ok);
        Assert.Equal("Failed to create the E57 Writer", error);
        Assert.True(Directory.Exists(Path.Combine(m_Folder, "out")));
        Assert.False(File.Exists(settings.E57FileOutPath));
    }

    [Fact]
    public void AMissingCloudFailsBeforeTheWriterIsOpened()
    {
        var settings = new E57ProcessorSettings
        {
            PointCloudFileInPath = Path.Combine(m_Folder, "missing.las"),
            E57FileOutPath = Path.Combine(m_Folder, "out", "cloud.e57"),
        };

        Assert.False(new E57Processor(settings, new Logger("e57")).Process(out string error));
        Assert.NotEqual("Failed to create the E57 Writer", error);
        Assert.False(Directory.Exists(Path.Combine(m_Folder, "out")));
    }
}
