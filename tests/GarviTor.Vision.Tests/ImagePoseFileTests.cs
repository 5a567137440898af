/*
 * Drives ImagePoseFileProcessor to turn image times into a .gs-vision pose file. Times come either
 * from a written image-time file, or from image file names placed on the video clock by a video
 * time file or a diagnostics file. Each image takes the pose of the nearest sample of a straight 1
 * m/s trajectory plus the calibration's camera offset. It also checks that a frameless video time
 * file and an image-less vision file are refused, and that image distance filtering treats q and
 * -q as one orientation.
 */
using GarviTor.Connect.Viewer;
using GarviTor.PoseFileProcessing;
using GarviTor.Tools.ImagePoseFileCreator.Common;
using GarviTor.Types;
using GarviTor.Vision;
using GarviTor.General.JsonUtilities;
using Xunit;

namespace GarviTor.Vision.Tests
{
    // The image pose file tool (133) hands its settings to ImagePoseFileProcessor once the licence check passed.
    public sealed class ImagePoseFileTests : IDisposable
    {
        private readonly string m_Folder = Directory.CreateTempSubdirectory("garvitor-pose-").FullName;

        public void Dispose() => Directory.Delete(m_Folder, true);

        private string Write(string name, string text)
        {
            var path = Path.Combine(m_Folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        // A trajectory along +X at 1 m/s, one sample a second, level and facing along X.
        private string Trajectory() => Write("traj.txt",
            string.Join("\n", Enumerable.Range(0, 11).Select(t => $"{t} {t} 0 0 1 0 0 0")));

        // Camera 0.1 m above the trajectory point, not rotated.
        private string CameraCalibration() => Write("camera_cal.json",
            "{\"metadata\":{\"hardware\":{\"cameraType\":\"Test camera\"}},\"systemCalibration\":{\"x\":0,\"y\":0,\"z\":0.1,\"roll\":0,\"pitch\":0,\"heading\":0}}");

        /// <summary>
        /// Each call writes fresh trajectory and calibration files, overwriting any from an earlier
        /// call in the same test.
        /// </summary>
        private ImagePoseFileCreatorSettings Settings(string visionFile) => new ImagePoseFileCreatorSettings
        {
            TrajectoryFileIn = Trajectory(),
            CameraCalibrationFileIn = CameraCalibration(),
            GSVisionFileOut = visionFile,
            ScannerType = ScannerType.HorizonX3,
            ScannerTypeForMetadata = PoseFileScannerType.HorizonX3,
            DatasetName = "test",
        };

        private static List<ConnectImagePoseFile.ImagePose> ImagePoses(string visionFile)
        {
            // Reads the written JSON straight into ImagePoseFileContents. A null result means the
            // file could not be read, and error says why.
            var contents = JsonFileIO<ConnectImagePoseFile.ImagePoseFileContents>.ReadFromFile(visionFile, "vision", out var error);
            Assert.True(contents != null, error);
            return contents.ImagePoseData;
        }

        [Fact]
        public void ImagesGetTheTrajectoryPoseAtTheirTimeWithTheCameraOffset()
        {
            var times = Path.Combine(m_Folder, "times.json");
            // The list is out of time order, so the output order shows the sorting. The 30 s image
            // lies beyond the trajectory's last sample at 10 s.
            var images = new List<ImagePathAndTime>
            {
                new ImagePathAndTime(5.0, Path.Combine(m_Folder, "images", "b.jpg")),
                new ImagePathAndTime(2.0, Path.Combine(m_Folder, "images", "a.jpg")),
                new ImagePathAndTime(30.0, Path.Combine(m_Folder, "images", "late.jpg")),
            };
            Assert.True(ImagePathAndTime.WriteToFile(times, images, out var error), error);
            var visionFile = Path.Combine(m_Folder, "out", "poses.gs-vision");

            Assert.True(new ImagePoseFileProcessor(Settings(visionFile), times, 1, null).CreateFiles(out error), error);

            // In time order; the image after the trajectory's end has no pose.
            var poses = ImagePoses(visionFile);
            Assert.Equal(2, poses.Count);
            Assert.EndsWith("a.jpg", poses[0].FileName);
            // Z is 0 on the trajectory, so the 0.1 comes entirely from the calibration's z offset.
            Assert.Equal(2.0, poses[0].X, 6);
            Assert.Equal(0.1, poses[0].Z, 6);
            Assert.EndsWith("b.jpg", poses[1].FileName);
            Assert.Equal(5.0, poses[1].X, 6);
        }

        [Fact]
        public void ImageTimesComeFromTheFileNamesAndTheVideoTimeFile()
        {
            var imageFolder = Directory.CreateDirectory(Path.Combine(m_Folder, "images")).FullName;
            // 12:00:03.500 on the camera clock; the video starts at 12:00:00 and its 100 frames last 10 s.
            File.WriteAllText(Path.Combine(imageFolder, "230514 12_00_03_500.jpg"), "");
            // The text file yields no pose, as Assert.Single below shows.
            File.WriteAllText(Path.Combine(imageFolder, "notes.txt"), "");
            // 100 frames between 43200 and 43210 s give 0.1 s per frame. The file name's
            // 12:00:03.500 is 43203.5 s, which is 3.5 s after the start.
            var video = Write("horizon_video.yaml", "start_time: 43200\nend_time: 43210\nframe_count: 100\n");
            var visionFile = Path.Combine(m_Folder, "poses.gs-vision");
            var settings = Settings(visionFile);

            // The fourth argument takes the video time file and the fifth the diagnostics file;
            // each test gives only one of them.
            var processor = new ImagePoseFileProcessor("test", ScannerType.HorizonX3, null, video, null, imageFolder,
                settings.TrajectoryFileIn, 0, null, settings.CameraCalibrationFileIn, visionFile, "", "", 1,
                ConnectImagePoseFile.FileVersion.V3Point2, null);
            Assert.True(processor.CreateFiles(out var error), error);

            // 3.5 s after the start plus one 0.1 s frame: the trajectory sample closest to 3.6 s.
            var poses = ImagePoses(visionFile);
            Assert.Single(poses);
            Assert.Equal(3.6, poses[0].Time, 6);
            // Trajectory samples sit at whole seconds, so time 3.6 takes X from the sample at 4
            // rather than an interpolated 3.6.
            Assert.Equal(4.0, poses[0].X, 6);
        }

        [Fact]
        public void ImageTimesCanComeFromTheDiagnosticsFile()
        {
            var imageFolder = Directory.CreateDirectory(Path.Combine(m_Folder, "images")).FullName;
            File.WriteAllText(Path.Combine(imageFolder, "230514 12_00_03_500.jpg"), "");
            var diagnostics = Write("diagnostics.txt",
                "{diag: [\"1.0\", \"1\", \"map\"], status: [{sh: [\"0\", \"a\", \"b\", \"c\"], kv: [\"user_event\", \"5\"]}]}\n" +
                "{diag: [\"2.0\", \"2\", \"map\"], status: [{kv: [\"video_start_time\", \"43200\", \"video_end_time\", \"43210\", \"video_frame_count\", \"100\"]}]}\n");
            var visionFile = Path.Combine(m_Folder, "poses.gs-vision");
            var settings = Settings(visionFile);

            var processor = new ImagePoseFileProcessor("test", ScannerType.HorizonX3, null, null, diagnostics, imageFolder,
                settings.TrajectoryFileIn, 0, null, settings.CameraCalibrationFileIn, visionFile, "", "", 1,
                ConnectImagePoseFile.FileVersion.V3Point2, null);
            Assert.True(processor.CreateFiles(out var error), error);

            Assert.Equal(3.6, Assert.Single(ImagePoses(visionFile)).Time, 6);
        }

        [Fact]
        public void AVideoTimeFileWithoutFramesIsRefused()
        {
            var imageFolder = Directory.CreateDirectory(Path.Combine(m_Folder, "images")).FullName;
            File.WriteAllText(Path.Combine(imageFolder, "230514 12_00_03_500.jpg"), "");
            // Equal start and end times with zero frames leave no frame length by which to place
            // the image.
            var video = Write("horizon_video.yaml", "start_time: 43200\nend_time: 43200\nframe_count: 0\n");
            var settings = Settings(Path.Combine(m_Folder, "poses.gs-vision"));

            var processor = new ImagePoseFileProcessor("test", ScannerType.HorizonX3, null, video, null, imageFolder,
                settings.TrajectoryFileIn, 0, null, settings.CameraCalibrationFileIn, settings.GSVisionFileOut, "", "", 1,
                ConnectImagePoseFile.FileVersion.V3Point2, null);

            Assert.False(processor.CreateFiles(out var error));
            Assert.Contains("do not span any frames", error);
            // The refusal comes before any vision file is written.
            Assert.False(File.Exists(settings.GSVisionFileOut));
        }

        [Fact]
        public void AVisionFileWithoutImagesIsRefusedAndSaysWhy()
        {
            // The file holds metadata only, with no image pose list.
            var visionFile = Write("no-images.gs-vision", "{\"metadata\":{\"version\":\"3.2\",\"name\":\"test\"}}");

            Assert.False(ConnectImagePoseFile.IsValidGSVisionFile(visionFile));
            Assert.False(ConnectImagePoseFile.ReadFile(visionFile, out _, out var error));
            Assert.Contains("no image poses", error);
        }

        [Fact]
        public void AStationaryRunKeepsOneImageWhenAPoseStoresItsOrientationWithTheOppositeSign()
        {
            // Six images at one spot; the fourth pose stores the unchanged orientation as -q.
            var trajectory = Write("still.txt", string.Join("\n", Enumerable.Range(0, 6).Select(t => $"{t} 5 0 0 {(t == 3 ? -1 : 1)} 0 0 0")));
            // The six image times match the six trajectory samples one to one.
            var filtering = new GarviTor.ImageProcessing.ImageDistanceFilter.ImageDistanceFiltering(new double[] { 0, 1, 2, 3, 4, 5 },
                new GarviTor.ImageProcessing.ImageDistanceFilter.ImageDistanceFilteringSettings { TrajectoryFileIn = trajectory, ScannerType = ScannerType.HorizonX3 });

            Assert.True(filtering.ChooseImagesToProcess(out var kept, out var error), error);
            // The first image and one image of the stationary run.
            Assert.Equal(2, kept.Count);
        }
    }
}
