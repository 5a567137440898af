/*
 * Tests GpsConverter, which reads NMEA GGA sentences (with or without GST) or Trimble Catalyst CSV
 * rows. It writes one comma-separated line per fix holding time of day in seconds, longitude,
 * latitude, altitude and an accuracy. Each test writes its input to its own temporary folder and
 * parses the output with the invariant culture. The last test calls the tool's private
 * command-line parser through reflection.
 */
using System.Globalization;
using GarviTor.GPS;
using GarviTor.Tools.GPSConversion.Common;
using Xunit;

namespace GarviTor.Tools.Conversion.Tests;

// GPSConversionTool (041) runs GpsConverter once its licence check has passed.
public class GpsConversionTests : IDisposable
{
    private readonly string m_Folder = Directory.CreateTempSubdirectory("gpsconv").FullName;

    public void Dispose() => Directory.Delete(m_Folder, true);

    private string WriteNmea(params string[] lines)
    {
        string path = Path.Combine(m_Folder, "in.nmea");
        File.WriteAllLines(path, lines);
        return path;
    }

    /// <summary>
    /// Parsing with the invariant culture means output written with a decimal comma would fail or
    /// split into extra columns.
    /// </summary>
    private static double[] Columns(string line) => line.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();

    [Fact]
    public void NmeaWithGstIsWrittenAsTimeLongitudeLatitudeAltitudeAccuracy()
    {
        string input = WriteNmea(
            "$GPGGA,120000.00,5130.0000,N,00007.5000,W,1,10,0.9,45.0,M,47.0,M,,*00",
            "$GPGST,120000.00,1.0,0.5,0.4,10,0.02,0.03,0.05*00",
            "$GPGGA,120001.00,5130.0060,N,00007.5000,W,1,10,0.9,46.0,M,47.0,M,,*00");
        string output = Path.Combine(m_Folder, "out", "gps.txt");

        bool ok = new GpsConverter(input, output, GpsDataType.NMEA_GGA_GST, false, null).Convert(out string error);

        Assert.True(ok, error);
        string[] lines = File.ReadAllLines(output);
        // The second fix has no GST of its time, so it is dropped.
        double[] point = Columns(Assert.Single(lines));
        // 120000.00 is 12 h, or 43 200 s into the day. 5130.0000 N is 51° 30.0′ = 51.5°, and
        // 00007.5000 W is 7.5′ = 0.125° west, hence −0.125.
        Assert.Equal(43200, point[0], 6);
        Assert.Equal(-0.125, point[1], 9);
        Assert.Equal(51.5, point[2], 9);
        // Without the ellipsoidal flag, the GGA altitude of 45.0 is kept as it is and the 47.0
        // geoid separation is not added.
        Assert.Equal(45.0, point[3], 6);
        // The accuracy is the GST sentence's last field, which in NMEA GST is the altitude
        // standard deviation.
        Assert.Equal(0.05, point[4], 9);
    }

    [Fact]
    public void EllipsoidalHeightAddsTheGeoidSeparationAndHdopIsTheAccuracyWithoutGst()
    {
        // 0130.0000 S gives −1.5°, 10007.5000 E gives 100 + 7.5/60 = 100.125°, and 000010.50 gives
        // 10.5 s.
        string input = WriteNmea("$GNGGA,000010.50,0130.0000,S,10007.5000,E,4,10,1.2,45.0,M,-3.5,M,,*00");
        string output = Path.Combine(m_Folder, "gps.txt");

        Assert.True(new GpsConverter(input, output, GpsDataType.NMEA_GGA_Only, true, null).Convert(out string error), error);

        double[] point = Columns(File.ReadAllLines(output).Single());
        Assert.Equal(10.5, point[0], 6);
        Assert.Equal(100.125, point[1], 9);
        Assert.Equal(-1.5, point[2], 9);
        // With the ellipsoidal flag set, the geoid separation is added: 45.0 + (−3.5) = 41.5.
        Assert.Equal(41.5, point[3], 6);
        // With no GST in use, the GGA's HDOP of 1.2 becomes the accuracy.
        Assert.Equal(1.2, point[4], 9);
    }

    [Fact]
    public void GstWantedButMissingFailsWithoutWritingTheOutput()
    {
        string input = WriteNmea("$GPGGA,120000.00,5130.0000,N,00007.5000,W,1,10,0.9,45.0,M,47.0,M,,*00");
        string output = Path.Combine(m_Folder, "gps.txt");

        // Asking for GGA with GST on a file that has no GST fails with this message and writes no
        // output file.
        Assert.False(new GpsConverter(input, output, GpsDataType.NMEA_GGA_GST, false, null).Convert(out string error));
        Assert.Equal("GPS data file is not of the correct format.", error);
        Assert.False(File.Exists(output));
    }

    [Fact]
    public void ACatalystFileConvertsAndReadsBackUnderADecimalCommaCulture()
    {
        string input = Path.Combine(m_Folder, "in.csv");
        // The output divides the first column by 1000 (43 200 500 becomes 43 200.5) and swaps the
        // next two columns so longitude comes before latitude.
        File.WriteAllLines(input, new[] { "43200500,51.5,-0.125,45.25,0.05" });
        string output = Path.Combine(m_Folder, "gps.txt");
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE uses a decimal comma, so this checks that both writing and reading keep the
        // decimal point.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.True(new GpsConverter(input, output, GpsDataType.TrimbleCatalyst, false, null).Convert(out string error), error);
            Assert.Equal(new[] { 43200.5, -0.125, 51.5, 45.25, 0.05 }, Columns(File.ReadAllLines(output).Single()));

            // The project's trajectory reader reads the converted file back under the same culture
            // and must recover the 45.25 altitude.
            Assert.True(new GarviTor.GPS.GPSFileReaders.GarviTorGPSTrajectoryReader().ReadGpsData(output, null, out var points, out error), error);
            Assert.Equal(45.25, points.Single().LLA.Altitude, 9);
        }
        finally
        {
            // Restoring the culture in finally keeps the German setting from leaking into later
            // code on this thread.
            CultureInfo.CurrentCulture = culture;
        }
    }

    // GPSConversionTool (041) reads its options before its licence check; a data type that maps to
    // none (here none given) is refused there, and a known one gives no error.
    [Fact]
    public void TheToolRefusesAGpsDataTypeThatMapsToNoType()
    {
        string input = WriteNmea("$GPGGA,120000.00,5130.0000,N,00007.5000,W,1,10,0.9,45.0,M,47.0,M,,*00");
        string output = Path.Combine(m_Folder, "gps.txt");
        // ParseCommandLine is a private instance method, so it is found by reflection. After
        // Invoke, its out error value is returned through slot 1 of the arguments array.
        var parse = typeof(GarviTor.Tools.GPSConversion.Tool.GPSConversionTool).GetMethod("ParseCommandLine",
            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!;

        object[] arguments = { new[] { "-g", input, "-o", output }, null };
        // With no -f option the data type maps to none, and parsing fails with "Invalid GPS data
        // type.".
        Assert.False((bool)parse.Invoke(new GarviTor.Tools.GPSConversion.Tool.GPSConversionTool(), arguments)!);
        Assert.Equal("Invalid GPS data type.", arguments[1]);

        arguments = new object[] { new[] { "-g", input, "-o", output, "-f", "GGA" }, null };
        // "-f GGA" names a known type, so parsing succeeds and the error comes back as an empty
        // string.
        Assert.True((bool)parse.Invoke(new GarviTor.Tools.GPSConversion.Tool.GPSConversionTool(), arguments)!);
        Assert.Equal("", arguments[1]);
    }
}
