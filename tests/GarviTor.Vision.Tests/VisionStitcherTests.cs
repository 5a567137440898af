/*
 * Draws fisheye lens image pairs, writes a video time file and runs VisionStitcherProcessor to
 * stitch each forward and rear pair into a 400 by 200 panorama timed on the video clock. It checks
 * the written image time file, the panorama's size and where each lens lands. The second test also
 * has the processor write a .gs-vision pose file, placing the panorama at the nearest trajectory
 * sample plus the camera offset.
 */
using GarviTor.General.Logging;
using GarviTor.ImageProcessing.ImageDistanceFilter;
using GarviTor.ImageProcessing.Stitching;
using GarviTor.PoseFileProcessing;
using GarviTor.Tools.VisionStitcher.Common;
using GarviTor.Vision;
using OpenCvSharp;
using Stitcher.Common;
using Xunit;

namespace GarviTor.Vision.Tests
{
    // The vision stitcher tool (035) hands its settings to VisionStitcherProcessor once the licence check passed.
    // Stitching runs ImageMagick, nona (Hugin) and enblend, the Debian packages imagemagick, hugin-tools and enblend.
    public sealed class VisionStitcherTests : IDisposable
    {
        private readonly string m_Folder = Directory.CreateTempSubdirectory("garvitor-stitch-").FullName;

        public void Dispose() => Directory.Delete(m_Folder, true);

        private string Write(string name, string text)
        {
            var path = Path.Combine(m_Folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        // Two fisheye lenses looking forward and back, each filling a 200 x 200 pixel image.
        private string CameraCalibration() => Write("camera_cal.json", @"{
  ""metadata"": { ""hardware"": { ""cameraType"": ""ZEB Vision"" } },
  ""systemCalibration"": { ""x"": 0, ""y"": 0, ""z"": 0.1, ""roll"": 0, ""pitch"": 0, ""heading"": 0 },
  ""lensParameters"": {
    ""forwardLensCalibration"": { ""lensType"": 2, ""fov"": 190, ""yaw"": 0, ""pitch"": 0, ""roll"": 0 },
    ""rearwardLensCalibration"": { ""lensType"": 2, ""fov"": 190, ""yaw"": 180, ""pitch"": 0, ""roll"": 0 },
    ""forwardLensSelectionArea"": { ""left"": 0, ""right"": 200, ""top"": 0, ""bottom"": 200 },
    ""rearwardLensSelectionArea"": { ""left"": 0, ""right"": 200, ""top"": 0, ""bottom"": 200 }
  }
}");

        private void WriteLensImage(string folder, string name, Scalar colour)
        {
            using var image = new Mat(200, 200, MatType.CV_8UC3, new Scalar(0, 0, 0));
            // Draws the lens's image circle, radius 98 and filled (thickness -1), in one colour;
            // the corners stay black.
            Cv2.Circle(image, new OpenCvSharp.Point(100, 100), 98, colour, -1);
            Assert.True(Cv2.ImWrite(Path.Combine(folder, name), image));
        }

        private ImageStitchingSettings Settings()
        {
            // Lens images are named by time with an F or R suffix, and the two at 03.500 form a
            // pair.
            var images = Directory.CreateDirectory(Path.Combine(m_Folder, "raw")).FullName;
            // 12:00:03.500 on the camera clock.
            WriteLensImage(images, "230514 12_00_03_500F.jpg", new Scalar(0, 0, 255));
            WriteLensImage(images, "230514 12_00_03_500R.jpg", new Scalar(255, 0, 0));
            // A lens image without its pair is not stitched.
            WriteLensImage(images, "230514 12_00_04_500F.jpg", new Scalar(0, 0, 255));
            var settings = new ImageStitchingSettings
            {
                CameraCalibrationFileIn = CameraCalibration(),
                // The video starts at 12:00:00 and its 100 frames last 10 s.
                VideoTimeFileIn = Write("horizon_video.yaml", "start_time: 43200\nend_time: 43210\nframe_count: 100\n"),
                ImagesFolderIn = images,
                StitchedImagesFolderOut = Path.Combine(m_Folder, "stitched"),
                ImageTimeFileOut = Path.Combine(m_Folder, "times.json"),
                MaxParallelProcesses = 1,
            };
            // These set the 400 x 200 output size asserted below.
            settings.StitchingParameters.OutputWidth = 400;
            settings.StitchingParameters.OutputHeight = 200;
            return settings;
        }

        [Fact]
        public void LensPairsAreStitchedIntoPanoramasTimedOnTheVideoClock()
        {
            var settings = Settings();
            var processor = new VisionStitcherProcessor(new Logger("test"), settings, new ImagePoseFileCreatorSettings(), new ImageDistanceFilteringSettings());
            // The pose and filtering settings are left empty, since this call writes only
            // panoramas and the image time file.
            Assert.True(processor.StitchImagesWithoutCreatingImagePoseFile(out _, out _, out var error), error);

            Assert.True(ImagePathAndTime.ReadFromFile(settings.ImageTimeFileOut, out var stitched, out error), error);
            var panorama = Assert.Single(stitched);
            // 3.5 s after the video start plus one 0.1 s frame.
            Assert.Equal(3.6, panorama.Time, 6);
            using var image = Cv2.ImRead(panorama.FilePath);
            Assert.Equal(400, image.Cols);
            Assert.Equal(200, image.Rows);
            // The forward lens (red) is at the centre of the panorama, the rear lens (blue) at its edges.
            var centre = image.At<Vec3b>(100, 200);
            var edge = image.At<Vec3b>(100, 5);
            Assert.True(centre[2] > 200 && centre[0] < 60, $"centre {centre}");
            Assert.True(edge[0] > 200 && edge[2] < 60, $"edge {edge}");
        }

        [Fact]
        public void StitchedPanoramasGetAnImagePoseFileFromTheTrajectory()
        {
            var settings = Settings();
            // Along +X at 1 m/s, one sample a second, level.
            var trajectory = Write("traj.txt", string.Join("\n", Enumerable.Range(0, 11).Select(t => $"{t} {t} 0 0 1 0 0 0")));
            var poseSettings = new ImagePoseFileCreatorSettings
            {
                TrajectoryFileIn = trajectory,
                CameraCalibrationFileIn = settings.CameraCalibrationFileIn,
                GSVisionFileOut = Path.Combine(m_Folder, "out", "poses.gs-vision"),
                ScannerType = GarviTor.Types.ScannerType.HorizonX3,
                DatasetName = "test",
            };
            // Distance filtering reads the same trajectory as the pose file.
            var filtering = new ImageDistanceFilteringSettings { TrajectoryFileIn = trajectory, ScannerType = GarviTor.Types.ScannerType.HorizonX3 };

            var processor = new VisionStitcherProcessor(new Logger("test"), settings, poseSettings, filtering);
            Assert.True(processor.StitchImagesAndCreateImagePoseFile(out _, out _, out var error), error);

            var contents = GarviTor.General.JsonUtilities.JsonFileIO<GarviTor.Connect.Viewer.ConnectImagePoseFile.ImagePoseFileContents>
                .ReadFromFile(poseSettings.GSVisionFileOut, "vision", out error);
            Assert.True(contents != null, error);
            var pose = Assert.Single(contents.ImagePoseData);
            Assert.Equal(3.6, pose.Time, 6);
            // X comes from the sample at 4 s, the one nearest 3.6 s, and Z = 0.1 comes from the
            // calibration.
            Assert.Equal(4.0, pose.X, 6);
            Assert.Equal(0.1, pose.Z, 6);
            // The image is found at the vision file's folder plus ImageBasePath plus FileName, so
            // the stitched panorama must be reachable from the pose file.
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(poseSettings.GSVisionFileOut), contents.MetaData.FileInfo.ImageBasePath, pose.FileName)));
        }
    }
}
