/*
 * Checks that the camera-data processor refuses a folder it cannot identify, with a separate
 * message for each case, and that the gyro file parser reads a line whose camera timestamp has
 * twenty digits. Process points the processor at the test folder, with pose settings naming a
 * trajectory and an output file inside it.
 */
using GarviTor.ImageProcessing.ImageDistanceFilter;
using GarviTor.PoseFileProcessing;
using InstaProcessor.Common;
using Xunit;

namespace GarviTor.Tools.Conversion.Tests;

// The Insta processor tool (146) runs ImageProcessor once its licence check has passed; the camera
// system is told from the text files of the camera data folder.
public class InstaProcessingTests : IDisposable
{
    private readonly string m_Folder = Directory.CreateTempSubdirectory("insta").FullName;

    public void Dispose() => Directory.Delete(m_Folder, true);

    private bool Process(out string error)
    {
        var poseSettings = new ImagePoseFileCreatorSettings { TrajectoryFileIn = Path.Combine(m_Folder, "traj.txt"), GSVisionFileOut = Path.Combine(m_Folder, "out.gs-vision") };
        return new ImageProcessor(m_Folder, Path.Combine(m_Folder, "scan.garvitor"), poseSettings, new ImageDistanceFilteringSettings(), new InstaProcessorSettings(),
            0, null, null, null, null).ProcessCameraData(out error);
    }

    [Fact]
    public void ACameraFolderWithoutItsSystemFilesIsRefused()
    {
        // A video file alone leaves no text file to tell the system from.
        File.WriteAllText(Path.Combine(m_Folder, "VID_0001.insv"), "");
        Assert.False(Process(out string error));
        Assert.Equal("No text files found in the camera data folder.", error);

        // A text file that matches no known system.
        File.WriteAllText(Path.Combine(m_Folder, "notes.txt"), "not camera data");
        Assert.False(Process(out error));
        Assert.Equal("System type cannot be determined from files in the camera data folder.", error);
    }

    [Fact]
    public void AGyroFileWithATwentyDigitCameraTimestampIsRead()
    {
        string path = Path.Combine(m_Folder, "gyro.txt");
        // The camera timestamp is larger than long.MaxValue, about 9.2e18, but still fits in an
        // unsigned 64-bit value.
        File.WriteAllText(path, "Timestamp:11617791995927396831,Datalogger_Timestamp:92733,Acceleration:0.0647288,0.125813,0.008932955,Rotation:0.0266236,-0.00174812,-0.000931137\n");

        Assert.True(InstaProcessor.Common.FileHandling.Insta360GyroDataFile.HasValidFirstLine(path));
        Assert.True(InstaProcessor.Common.FileHandling.Insta360GyroDataFile.ParseGyroDataFile(path, out var gyroData, out string error), error);
        // The datalogger timestamp is in milliseconds, so 92733 becomes 92.733 s.
        Assert.Equal(92.733, gyroData.Single().DataloggerTimestampS, 6);
    }
}
