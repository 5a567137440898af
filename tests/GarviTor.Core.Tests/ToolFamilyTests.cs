/*
 * Drives the phone synchroniser, the panorama image aligner and the floor plan reader on files
 * written into a fresh temporary folder, then reads back what each one wrote. Every trajectory
 * line comes from TrajectoryLine with y and z held at 2 and 3, so a placed position can be checked
 * by its x alone. The phone tests build the gyro rates from the same Heading function as the
 * trajectory, shifted by a known clock offset, so the offset the correlation finds decides where
 * each note and image lands. Tests that switch CurrentCulture to de-DE restore it in a finally
 * block.
 */
using System.Globalization;
using System.Xml.Linq;
using GarviTor.Revo.ZebPanoAligner;
using GarviTor.Tools.PhoneSync.Common;
using Xunit;

namespace GarviTor.Core.Tests;

/// <summary>
/// What the tools do once their licence check has passed: the class each tool calls, joined as
/// the tool joins it, on data made here.
/// </summary>
public class ToolFamilyTests : IDisposable
{
    /// <summary>
    /// A new folder name per test class instance, and xUnit builds one instance per test, so tests
    /// do not share files; the constructor creates it and Dispose deletes it with all its contents.
    /// </summary>
    private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "GarviTorToolTests_" + Guid.NewGuid().ToString("N"));

    public ToolFamilyTests() => Directory.CreateDirectory(m_Folder);

    public void Dispose() => Directory.Delete(m_Folder, true);

    /// <summary>
    /// Heading in degrees at time t. The frequencies 0.7, 1.9 and 0.23 rad/s share a period of 200π
    /// s, about 628 s, longer than any trajectory here, so the signal does not repeat inside a
    /// scan.
    /// </summary>
    private static double Heading(double t) => 30 * Math.Sin(0.7 * t) + 20 * Math.Sin(1.9 * t + 1) + 10 * Math.Sin(0.23 * t);

    /// <summary>
    /// One trajectory sample: time and x to two decimals, y 2 and z 3, then cos(half), 0, 0,
    /// sin(half), a rotation of heading degrees about z with its scalar part first. For heading 90,
    /// half is π/4 and both parts are about 0.7071; invariant culture keeps the decimal point.
    /// </summary>
    private static string TrajectoryLine(double t, double x, double heading)
    {
        double half = heading * Math.PI / 360;
        return string.Create(CultureInfo.InvariantCulture, $"{t:F2} {x:F2} 2.00 3.00 {Math.Cos(half):R} 0 0 {Math.Sin(half):R}");
    }

    /// <summary>
    /// PhoneSyncTool: the phone gyro is 1012 s behind the scanner clock, so it starts 12 s into an
    /// 80 s scan; the cross-correlation finds that, so each note and image is placed where the
    /// scanner was at that moment.
    /// </summary>
    [Fact]
    public void PhoneSyncPlacesNotesAndImagesAtTheCorrelatedScannerPositions()
    {
        // Phone time s is scanner time s + 1012, and the trajectory starts at 1000, so the gyro
        // begins 12 s into the scan.
        const double offset = 1012.0;
        string trajectory = Path.Combine(m_Folder, "scan.txt");
        // 8000 samples 0.01 s apart span scanner times 1000 to 1079.99, with x equal to the time,
        // so a label's x shows the moment it was placed at.
        File.WriteAllLines(trajectory, Enumerable.Range(0, 8000).Select(k => 1000 + k * 0.01).Select(t => TrajectoryLine(t, t, Heading(t))));

        var gyroLines = new List<string>();
        for (int i = 0; i < 7000; i++)
        {
            double s = i * 0.01;
            // Backward difference of the scanner heading at s + offset over one 0.01 s step, in
            // degrees per second; it is written in radians per second.
            double rateDegrees = (Heading(s + offset) - Heading(s + offset - 0.01)) / 0.01;
            string note = i == 1000 ? ",door" : i == 2000 ? ",window" : "";
            // Each row is phone milliseconds (10 ms per sample), the rate, and at rows 1000 and
            // 2000 a note as a third field.
            gyroLines.Add(string.Create(CultureInfo.InvariantCulture, $"{i * 10},{rateDegrees * Math.PI / 180:R}{note}"));
        }
        string gyro = Path.Combine(m_Folder, "gyro.csv");
        File.WriteAllLines(gyro, gyroLines);

        string images = Directory.CreateDirectory(Path.Combine(m_Folder, "images")).FullName;
        // Images are named by phone milliseconds: 5000 ms is 5 s, scanner time 1017, and 30000 ms
        // is scanner time 1042.
        File.WriteAllText(Path.Combine(images, "5000.jpg"), "a");
        File.WriteAllText(Path.Combine(images, "30000.jpg"), "b");
        // A name that is not a number is left out: only two images are renamed and only four label
        // lines are written.
        File.WriteAllText(Path.Combine(images, "notatime.jpg"), "c");
        string imagesOut = Path.Combine(m_Folder, "renamed");
        string labels = Path.Combine(m_Folder, "labels.txt");

        var sync = new PhoneScannerSync(trajectory, gyro, images, imagesOut, labels, _ => { });
        Assert.True(sync.Synchronise(out string error), error);

        var lines = File.ReadAllLines(labels).Select(l => l.Split(',')).ToList();
        Assert.Equal(4, lines.Count);
        // Notes come first, then images; door at row 1000 is phone 10 s, so 1012 + 10 = 1022, and
        // window at 20 s gives 1032.
        Assert.Equal(new[] { "1022", "1032", "1017", "1042" }, lines.Select(l => l[0]));
        Assert.All(lines, l => Assert.Equal(new[] { "2", "3" }, l.Skip(1).Take(2)));
        Assert.Equal(new[] { "door", "window", "", "" }, lines.Select(l => l[5]));
        // Renamed images are numbered in label order and dated by their phone milliseconds counted
        // from 1970-01-01, so 5000 ms gives 00-00-05.
        Assert.Equal(new[] { "", "", "Photo1_1970-01-01_00-00-05.jpg", "Photo2_1970-01-01_00-00-30.jpg" }, lines.Select(l => l[4]));
        Assert.Equal(new[] { "Photo1_1970-01-01_00-00-05.jpg", "Photo2_1970-01-01_00-00-30.jpg" },
            Directory.GetFiles(imagesOut).Select(Path.GetFileName).Order());
    }

    [Fact]
    public void PhoneSyncPlacesASingleNote()
    {
        // Same scan and gyro as the test above, but with one note and one image, so the labels
        // hold exactly one note line and one image line.
        const double offset = 1012.0;
        string trajectory = Path.Combine(m_Folder, "scan.txt");
        File.WriteAllLines(trajectory, Enumerable.Range(0, 8000).Select(k => 1000 + k * 0.01).Select(t => TrajectoryLine(t, t, Heading(t))));
        string gyro = Path.Combine(m_Folder, "gyro.csv");
        File.WriteAllLines(gyro, Enumerable.Range(0, 7000).Select(i => string.Create(CultureInfo.InvariantCulture,
            $"{i * 10},{(Heading(i * 0.01 + offset) - Heading(i * 0.01 + offset - 0.01)) / 0.01 * Math.PI / 180:R}{(i == 1000 ? ",door" : "")}")));
        string images = Directory.CreateDirectory(Path.Combine(m_Folder, "images")).FullName;
        File.WriteAllText(Path.Combine(images, "5000.jpg"), "a");
        string labels = Path.Combine(m_Folder, "labels.txt");

        var sync = new PhoneScannerSync(trajectory, gyro, images, Path.Combine(m_Folder, "renamed"), labels, _ => { });
        Assert.True(sync.Synchronise(out string error), error);

        var lines = File.ReadAllLines(labels).Select(l => l.Split(',')).ToList();
        Assert.Equal(new[] { "door", "" }, lines.Select(l => l[5]));
        Assert.Equal("1022", lines[0][0]);
    }

    [Fact]
    public void PhoneSyncRefusesTooShortAScan()
    {
        string trajectory = Path.Combine(m_Folder, "short.txt");
        // 100 samples is far below the 6000 required; the gyro file passed below is never written,
        // yet the error names the trajectory.
        File.WriteAllLines(trajectory, Enumerable.Range(0, 100).Select(k => TrajectoryLine(k * 0.01, 0, 0)));

        var sync = new PhoneScannerSync(trajectory, Path.Combine(m_Folder, "gyro.csv"), m_Folder, m_Folder, Path.Combine(m_Folder, "l.txt"), null);

        Assert.False(sync.Synchronise(out string error));
        Assert.Equal("Insufficient points in the scan trajectory (minimum of 6000 required).", error);
    }

    /// <summary>
    /// PanoConnectTool / PanoTool with a time-synchronised camera: each image, named by its local
    /// capture time, is placed at the trajectory sample of that time in the image positions XML.
    /// </summary>
    [Fact]
    public void PanoAlignerWritesTheTrajectoryPositionOfEachTimeSynchedImage()
    {
        // Trajectory times are Unix seconds from start, 6000 samples covering 0 to 59.99 s, with x
        // equal to the seconds since start.
        const long start = 1_700_000_000;
        string trajectory = Path.Combine(m_Folder, "scan.txt");
        File.WriteAllLines(trajectory, Enumerable.Range(0, 6000).Select(k => TrajectoryLine(start + k * 0.01, k * 0.01, 0)));

        string images = Directory.CreateDirectory(Path.Combine(m_Folder, "panos")).FullName;
        foreach (var seconds in new[] { 12, 40, 75 })
        {
            // The 75 s image lies after the last sample at 59.99 s and gets no frame.
            string name = DateTimeOffset.FromUnixTimeSeconds(start + seconds).LocalDateTime.ToString("yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture);
            File.WriteAllText(Path.Combine(images, name + ".jpg"), "x");
        }
        string output = Path.Combine(m_Folder, "out", "positions.xml");

        var aligner = new ZebPanoImageAligner(trajectory, images, null, ZebPanoInfo.CameraType.TimeSynched, Path.GetDirectoryName(output), output);
        Assert.True(aligner.Align(out string error), error);

        var frames = XDocument.Load(output).Descendants("ImageFrame").ToList();
        // Translation is x y z to four decimals with a trailing space, and x equals the capture's
        // seconds since start.
        Assert.Equal(new[] { "12.0000 2.0000 3.0000 ", "40.0000 2.0000 3.0000 " }, frames.Select(f => f.Element("Translation")!.Value));
        Assert.All(frames, f => Assert.StartsWith("./panos/", f.Element("Path")!.Value));
    }

    /// <summary>
    /// An image taken before the trajectory starts is skipped, so the others are each written with
    /// their own file; an operator heading about north (1 and 359 degrees in turn) gives a rotation near 0;
    /// the numbers are written with a decimal point whatever the machine's culture.
    /// </summary>
    [Fact]
    public void PanoAlignerPairsEachTimeSynchedImageWithItsOwnPositionAndHeading()
    {
        const long start = 1_700_000_000;
        string trajectory = Path.Combine(m_Folder, "scan.txt");
        // Heading alternates between +1 and −1 (359) degrees sample by sample, so a stored
        // rotation may fall just above 0 or just below 360.
        File.WriteAllLines(trajectory, Enumerable.Range(0, 6000).Select(k => TrajectoryLine(start + k * 0.01, k * 0.01, k % 2 == 0 ? 1 : -1)));

        string images = Directory.CreateDirectory(Path.Combine(m_Folder, "panos")).FullName;
        var names = new[] { -5, 12, 40 }.Select(seconds =>
            DateTimeOffset.FromUnixTimeSeconds(start + seconds).LocalDateTime.ToString("yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture) + ".jpg").ToList();
        foreach (var name in names)
            File.WriteAllText(Path.Combine(images, name), "x");
        string output = Path.Combine(m_Folder, "out", "positions.xml");

        // Written with a point on a machine whose culture writes a decimal comma.
        var culture = CultureInfo.CurrentCulture;
        // de-DE writes a decimal comma, so a value formatted with the current culture would fail
        // the invariant parse below.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var aligner = new ZebPanoImageAligner(trajectory, images, null, ZebPanoInfo.CameraType.TimeSynched, Path.GetDirectoryName(output), output);
            Assert.True(aligner.Align(out string error), error);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }

        var frames = XDocument.Load(output).Descendants("ImageFrame").ToList();
        Assert.Equal(new[] { "12.0000 2.0000 3.0000 ", "40.0000 2.0000 3.0000 " }, frames.Select(f => f.Element("Translation")!.Value));
        // With the −5 s image dropped, each remaining frame keeps its own file, 12 s then 40 s in
        // order.
        Assert.Equal(names.Skip(1), frames.Select(f => Path.GetFileName(f.Element("Path")!.Value)));
        Assert.All(frames, f =>
        {
            double rotation = double.Parse(f.Element("Rotation")!.Value, CultureInfo.InvariantCulture);
            Assert.True(Math.Min(rotation, 360 - rotation) < 2, $"rotation {rotation}");
        });
    }

    /// <summary>
    /// The floor heights of a floor plan file are read with a decimal point whatever the machine's culture.
    /// </summary>
    [Fact]
    public void FloorPlanHeightsAreReadWithADecimalPointInAnyCulture()
    {
        string file = Path.Combine(m_Folder, "floors.yaml");
        // One scene with decimal-point heights; the test expects it under the key "floor 1".
        File.WriteAllText(file, "sceneParameters:\n  scene1:\n    floorHeight: 1.5\n    ceilingHeight: 4.25\n");

        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.True(GarviTor.Revo.DataProcessing.FloorPlanHandler.CreateFromFile(file, out var floorPlan, out string error), error);
            Assert.Equal(1.5, floorPlan.Floors["floor 1"].Floor);
            Assert.Equal(4.25, floorPlan.Floors["floor 1"].Ceiling);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
