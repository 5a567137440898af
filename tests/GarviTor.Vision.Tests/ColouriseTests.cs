/*
 * Writes small LAS patches of points north of, south of and beyond the range of one level
 * panorama, plus a .gs-vision pose file that points at it. It then runs ColouriseProcessor and
 * checks each patch's colour in the output cloud. The tests cover the default keeping of
 * uncoloured points, RemoveUncolouredPoints, TemporalFiltering with matching times, and the
 * refusal of temporal filtering when every point has time 0, which leaves no output file.
 */
using GarviTor.Connect.Viewer;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.LASZ;
using GarviTor.Tools.Colourise.Common;
using laszip.net;
using OpenCvSharp;
using Xunit;

namespace GarviTor.Vision.Tests
{
    // The colourise tool (140) hands its settings to ColouriseProcessor once the licence check passed.
    public sealed class ColouriseTests : IDisposable
    {
        private readonly string m_Folder = Directory.CreateTempSubdirectory("garvitor-colourise-").FullName;

        public void Dispose() => Directory.Delete(m_Folder, true);

        // A patch of points (2 cm apart) around the given centre, on a wall facing the origin.
        private static IEnumerable<PointCloudPoint> Patch(double x, double y, double z, double time) =>
            from i in Enumerable.Range(-2, 5)
            from k in Enumerable.Range(-2, 5)
            select new PointCloudPoint(x + (y == 0 ? 0 : i * 0.02), y + (y == 0 ? i * 0.02 : 0), z + k * 0.02, 100, 1, 0, time, new ushort[3]);

        private string WriteCloud(IEnumerable<PointCloudPoint> points)
        {
            var path = Path.Combine(m_Folder, "cloud.las");
            // LAS point format 3 stores both GPS time and RGB, which the temporal tests and the
            // colour checks both need.
            var header = new laszip_header { point_data_format = 3, x_scale_factor = 0.001, y_scale_factor = 0.001, z_scale_factor = 0.001 };
            Assert.True(LASZFileReadWrite.WriteLASZFile(path, points.ToList(), header, out var error), error);
            return path;
        }

        // One panorama taken at the origin, level: its left half red, its right half blue.
        private string WriteVisionFile(double imageTime)
        {
            var imageFolder = Directory.CreateDirectory(Path.Combine(m_Folder, "images")).FullName;
            var imagePath = Path.Combine(imageFolder, "pano.jpg");
            // OpenCV scalars are BGR, so this fills the 400 x 200 image blue, and the left 200 x
            // 200 rectangle below is painted red.
            using (var image = new Mat(200, 400, MatType.CV_8UC3, new Scalar(255, 0, 0)))
            {
                image[new OpenCvSharp.Rect(0, 0, 200, 200)].SetTo(new Scalar(0, 0, 255));
                Assert.True(Cv2.ImWrite(imagePath, image));
            }

            var visionFile = Path.Combine(m_Folder, "poses.gs-vision");
            // Every pose sits at the origin with zero rotation, so a point's direction alone
            // chooses its pixel.
            var properties = ImagePoseFileProperties.CreateVersion3Pt2("test", "camera", "1", Path.Combine(m_Folder, "traj.txt"),
                null, new PoseData(0, 0, 0), null, new PoseData(0, 0, 0, 0, 0, 0, true),
                new[] { imageTime }, new[] { imagePath }, new[] { new PoseData(0, 0, 0, 0, 0, 0, true) },
                new[] { ConnectImagePoseFile.ImageType.RGB }, PoseFileScannerType.Horizon);
            Assert.True(ConnectImagePoseFile.WriteFile(properties, visionFile, out var error), error);
            return visionFile;
        }

        private static List<PointCloudPoint> ReadCloud(string path)
        {
            Assert.True(LASZFileReadWrite.ReadLASZFile(path, out List<PointCloudPoint> points, out _, out var error), error);
            return points;
        }

        private static void AssertColour(PointCloudPoint point, int red, int green, int blue)
        {
            // The ±8 margin per channel allows for JPEG compression of the panorama.
            Assert.InRange(point.RGB[0], red - 8, red + 8);
            Assert.InRange(point.RGB[1], green - 8, green + 8);
            Assert.InRange(point.RGB[2], blue - 8, blue + 8);
        }

        [Fact]
        public void PointsTakeThePanoramaColourInTheirDirection()
        {
            // North (+Y) maps to the left half of the panorama, south to the right; the far
            // patch lies beyond the 30 m range.
            var cloud = WriteCloud(Patch(0, 5, 0.5, 10).Concat(Patch(0, -5, 0.5, 10)).Concat(Patch(0, 40, 0.5, 10)));
            var settings = new ColouriserProcessorSettings
            {
                PointcloudFileInPath = cloud,
                PointcloudFileOutPath = Path.Combine(m_Folder, "out", "coloured.las"),
                VisionFileInPath = WriteVisionFile(10),
            };

            // The processor reads both inputs from settings and writes PointcloudFileOutPath,
            // including the "out" folder that the read below depends on.
            Assert.True(new ColouriseProcessor(settings, null).Colourise(out var error), error);

            var points = ReadCloud(settings.PointcloudFileOutPath);
            // All 75 points are kept; the 25 beyond range keep their zero RGB.
            Assert.Equal(75, points.Count);
            Assert.All(points.Take(25), p => AssertColour(p, 255, 0, 0));
            Assert.All(points.Skip(25).Take(25), p => AssertColour(p, 0, 0, 255));
            Assert.All(points.Skip(50), p => AssertColour(p, 0, 0, 0));
        }

        [Fact]
        public void UncolouredPointsAreLeftOutWhenAsked()
        {
            var cloud = WriteCloud(Patch(0, 5, 0.5, 10).Concat(Patch(0, 40, 0.5, 10)));
            var settings = new ColouriserProcessorSettings
            {
                PointcloudFileInPath = cloud,
                PointcloudFileOutPath = Path.Combine(m_Folder, "coloured.las"),
                VisionFileInPath = WriteVisionFile(10),
                RemoveUncolouredPoints = true,
            };

            Assert.True(new ColouriseProcessor(settings, null).Colourise(out var error), error);

            var points = ReadCloud(settings.PointcloudFileOutPath);
            // Only the patch at Y = 5 is coloured, so the one at Y = 40 is dropped.
            Assert.Equal(25, points.Count);
            Assert.All(points, p => Assert.True(p.Y < 10));
        }

        [Fact]
        public void TemporalFilteringColoursFromTheImageAtThePointsTime()
        {
            var cloud = WriteCloud(Patch(0, 5, 0.5, 10).Concat(Patch(0, -5, 0.5, 10)));
            var settings = new ColouriserProcessorSettings
            {
                PointcloudFileInPath = cloud,
                PointcloudFileOutPath = Path.Combine(m_Folder, "coloured.las"),
                VisionFileInPath = WriteVisionFile(10),
                TemporalFiltering = true,
            };

            Assert.True(new ColouriseProcessor(settings, null).Colourise(out var error), error);

            var points = ReadCloud(settings.PointcloudFileOutPath);
            // Points and image share time 10, so temporal filtering gives the same colours as the
            // first test.
            Assert.All(points.Take(25), p => AssertColour(p, 255, 0, 0));
            Assert.All(points.Skip(25), p => AssertColour(p, 0, 0, 255));
        }

        [Fact]
        public void TemporalFilteringIsRefusedForACloudWithoutTimes()
        {
            var cloud = WriteCloud(Patch(0, 5, 0.5, 0));
            var settings = new ColouriserProcessorSettings
            {
                PointcloudFileInPath = cloud,
                PointcloudFileOutPath = Path.Combine(m_Folder, "coloured.las"),
                VisionFileInPath = WriteVisionFile(10),
                TemporalFiltering = true,
            };

            Assert.False(new ColouriseProcessor(settings, null).Colourise(out var error));
            // With every point at time 0, the processor reports that the cloud has no times.
            Assert.Contains("no times", error);
            // The refusal comes before any output file is written.
            Assert.False(File.Exists(settings.PointcloudFileOutPath));
        }
    }
}
