// Stand-in for the PDAL command-line program, which this machine's packages do not have. It runs
// `pdal pipeline <file.json>` for the pipelines 065 writes: a LAS input file, then the stages
// filters.transformation, filters.crop, filters.voxelcenternearestneighbor, filters.outlier (statistical),
// filters.range, filters.sort, writers.las and writers.gdal (a point-count raster as a plain TIFF with its
// .tfw world file). LAS is read and written uncompressed; a .laz output is written uncompressed too, and read
// back; a compressed LAZ input is refused by the LAS stand-in with its error.
// Any other command or stage fails with a message and exit code 1.
using System.Globalization;
using GarviTor.Spatial;
using GarviTor.Spatial.LASZ;
using laszip.net;
using Newtonsoft.Json.Linq;

namespace Pdal;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 2 || args[0] != "pipeline")
        {
            Console.Error.WriteLine("usage: pdal pipeline <pipeline.json> (only the pipeline command is available in this stand-in)");
            return 1;
        }
        try
        {
            JArray stages = (JArray)JObject.Parse(File.ReadAllText(args[1]))["pipeline"];
            if (stages == null || stages.Count == 0 || stages[0].Type != JTokenType.String)
                throw new InvalidOperationException("The pipeline must start with its input file name.");
            string input = (string)stages[0];
            if (!LASZFileReadWrite.ReadLASZFile(input, out List<PointCloudPoint> points, out laszip_header header, out string error))
                throw new InvalidOperationException(error);
            foreach (JObject stage in stages.Skip(1).Cast<JObject>())
                points = RunStage(stage, points, header);
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine($"PDAL: {e.Message}");
            return 1;
        }
    }

    private static string Text(JObject stage, string name) => (string)stage[name] ?? throw new InvalidOperationException($"{stage["type"]}: no {name}.");

    private static double Number(JObject stage, string name) => double.Parse(Text(stage, name), CultureInfo.InvariantCulture);

    private static double[] Numbers(string text) => text.Split(new[] { ' ', ',', '(', ')', '[', ']' }, StringSplitOptions.RemoveEmptyEntries)
        .Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();

    private static List<PointCloudPoint> RunStage(JObject stage, List<PointCloudPoint> points, laszip_header header)
    {
        switch ((string)stage["type"])
        {
            case "filters.transformation":
                Transform(points, Numbers(Text(stage, "matrix")));
                return points;
            case "filters.crop":
                return Crop(points, Numbers(Text(stage, "bounds")));
            case "filters.voxelcenternearestneighbor":
                return VoxelCentreNearestNeighbour(points, Number(stage, "cell"));
            case "filters.outlier":
                if ((string)stage["method"] != "statistical")
                    throw new InvalidOperationException("filters.outlier: only the statistical method is available.");
                ClassifyStatisticalOutliers(points, (int)Number(stage, "mean_k"), Number(stage, "multiplier"));
                return points;
            case "filters.range":
                return Range(points, Text(stage, "limits"));
            case "filters.sort":
                if (Text(stage, "dimension") != "GpsTime")
                    throw new InvalidOperationException("filters.sort: only GpsTime is available.");
                var sorted = points.OrderBy(p => p.GpsTime).ToList();
                if (string.Equals((string)stage["order"], "DESC", StringComparison.OrdinalIgnoreCase))
                    sorted.Reverse();
                return sorted;
            case "writers.las":
                // The "compression" option is not honoured: the LAS stand-in writes a .laz file uncompressed.
                if (!LASZFileReadWrite.WriteLASZFile(Text(stage, "filename"), points, header, out string error))
                    throw new InvalidOperationException(error);
                return points;
            case "writers.gdal":
                WriteCountRaster(points, Number(stage, "resolution"), Text(stage, "filename"));
                return points;
            default:
                throw new InvalidOperationException($"Stage {stage["type"]} is not available in this stand-in.");
        }
    }

    // A row-major 4x4 matrix applied to every point.
    private static void Transform(List<PointCloudPoint> points, double[] m)
    {
        if (m.Length != 16)
            throw new InvalidOperationException("filters.transformation: the matrix needs 16 values.");
        foreach (PointCloudPoint p in points)
        {
            double x = p.X, y = p.Y, z = p.Z;
            p.X = m[0] * x + m[1] * y + m[2] * z + m[3];
            p.Y = m[4] * x + m[5] * y + m[6] * z + m[7];
            p.Z = m[8] * x + m[9] * y + m[10] * z + m[11];
        }
    }

    // Bounds ([xmin,xmax],[ymin,ymax]) or ([xmin,xmax],[ymin,ymax],[zmin,zmax]); points on a bound are kept.
    private static List<PointCloudPoint> Crop(List<PointCloudPoint> points, double[] b)
    {
        if (b.Length != 4 && b.Length != 6)
            throw new InvalidOperationException("filters.crop: bounds need 2 or 3 ranges.");
        return points.Where(p => p.X >= b[0] && p.X <= b[1] && p.Y >= b[2] && p.Y <= b[3] && (b.Length == 4 || (p.Z >= b[4] && p.Z <= b[5]))).ToList();
    }

    // One point per occupied cube of the given edge: the one nearest the cube's centre.
    private static List<PointCloudPoint> VoxelCentreNearestNeighbour(List<PointCloudPoint> points, double cell)
    {
        if (points.Count == 0)
            return points;
        double x0 = points.Min(p => p.X), y0 = points.Min(p => p.Y), z0 = points.Min(p => p.Z);
        return points.GroupBy(p => (Math.Floor((p.X - x0) / cell), Math.Floor((p.Y - y0) / cell), Math.Floor((p.Z - z0) / cell)))
            .Select(g =>
            {
                double cx = x0 + (g.Key.Item1 + 0.5) * cell, cy = y0 + (g.Key.Item2 + 0.5) * cell, cz = z0 + (g.Key.Item3 + 0.5) * cell;
                return g.MinBy(p => (p.X - cx) * (p.X - cx) + (p.Y - cy) * (p.Y - cy) + (p.Z - cz) * (p.Z - cz));
            }).ToList();
    }

    // Points whose mean distance to their k neighbours exceeds the mean of those distances by more than
    // multiplier standard deviations are classed as noise (7).
    private static void ClassifyStatisticalOutliers(List<PointCloudPoint> points, int k, double multiplier)
    {
        if (points.Count <= k)
            return;
        var grid = new NeighbourGrid(points);
        var meanDistances = new double[points.Count];
        for (int i = 0; i < points.Count; i++)
            meanDistances[i] = grid.NearestDistances(i, k).Average();
        double mean = meanDistances.Average();
        double deviation = Math.Sqrt(meanDistances.Sum(d => (d - mean) * (d - mean)) / (points.Count - 1));
        double threshold = mean + multiplier * deviation;
        for (int i = 0; i < points.Count; i++)
        {
            if (meanDistances[i] > threshold)
                points[i].Classification = 7;
        }
    }

    // Limits such as Classification![7:7] (drop the range) or Z[0:10] (keep the range), comma separated.
    private static List<PointCloudPoint> Range(List<PointCloudPoint> points, string limits)
    {
        foreach (string limit in limits.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            int open = limit.IndexOf('[');
            bool exclude = open > 0 && limit[open - 1] == '!';
            string dimension = limit.Substring(0, exclude ? open - 1 : open);
            string[] range = limit.Substring(open + 1).TrimEnd(']').Split(':');
            double minimum = range[0].Length == 0 ? double.MinValue : double.Parse(range[0], CultureInfo.InvariantCulture);
            double maximum = range[1].Length == 0 ? double.MaxValue : double.Parse(range[1], CultureInfo.InvariantCulture);
            Func<PointCloudPoint, double> value = dimension switch
            {
                "X" => p => p.X,
                "Y" => p => p.Y,
                "Z" => p => p.Z,
                "Classification" => p => p.Classification,
                "Intensity" => p => p.Intensity,
                "GpsTime" => p => p.GpsTime,
                _ => throw new InvalidOperationException($"filters.range: dimension {dimension} is not available.")
            };
            points = points.Where(p => (value(p) >= minimum && value(p) <= maximum) != exclude).ToList();
        }
        return points;
    }

    // The number of points in each cell of a grid over X and Y (north up), as a 16-bit TIFF with a .tfw
    // world file giving the cell size and the centre of the top left cell.
    private static void WriteCountRaster(List<PointCloudPoint> points, double resolution, string filePath)
    {
        if (points.Count == 0)
            throw new InvalidOperationException("writers.gdal: no points to rasterise.");
        double xMin = points.Min(p => p.X), yMax = points.Max(p => p.Y);
        int width = (int)Math.Floor((points.Max(p => p.X) - xMin) / resolution) + 1;
        int height = (int)Math.Floor((yMax - points.Min(p => p.Y)) / resolution) + 1;
        var counts = new short[width * height];
        foreach (PointCloudPoint p in points)
        {
            int column = (int)Math.Floor((p.X - xMin) / resolution), row = (int)Math.Floor((yMax - p.Y) / resolution);
            int index = row * width + column;
            counts[index] = (short)Math.Min(short.MaxValue, counts[index] + 1);
        }

        using (var writer = new BinaryWriter(File.Create(filePath)))
        {
            const int entryCount = 10;
            int dataOffset = 8 + 2 + entryCount * 12 + 4;
            writer.Write((byte)'I');
            writer.Write((byte)'I');
            writer.Write((short)42);
            writer.Write(8);
            writer.Write((short)entryCount);
            void Entry(short tag, short type, int value)
            {
                writer.Write(tag);
                writer.Write(type);
                writer.Write(1);
                if (type == 3)
                {
                    writer.Write((short)value);
                    writer.Write((short)0);
                }
                else
                    writer.Write(value);
            }
            Entry(256, 4, width);               // ImageWidth
            Entry(257, 4, height);              // ImageLength
            Entry(258, 3, 16);                  // BitsPerSample
            Entry(259, 3, 1);                   // Compression: none
            Entry(262, 3, 1);                   // PhotometricInterpretation: black is zero
            Entry(273, 4, dataOffset);          // StripOffsets
            Entry(277, 3, 1);                   // SamplesPerPixel
            Entry(278, 4, height);              // RowsPerStrip
            Entry(279, 4, counts.Length * 2);   // StripByteCounts
            Entry(339, 3, 2);                   // SampleFormat: signed integer
            writer.Write(0);
            foreach (short count in counts)
                writer.Write(count);
        }
        string F(double v) => v.ToString("R", CultureInfo.InvariantCulture);
        File.WriteAllLines(Path.ChangeExtension(filePath, ".tfw"), new[]
        {
            F(resolution), "0", "0", F(-resolution), F(xMin + resolution / 2), F(yMax - resolution / 2)
        });
    }
}

// Nearest neighbours through a uniform grid of cubes holding about a few points each.
internal class NeighbourGrid
{
    private readonly List<PointCloudPoint> m_Points;
    private readonly double m_Cell;
    private readonly double m_X0, m_Y0, m_Z0;
    private readonly Dictionary<(int, int, int), List<int>> m_Cells = new();

    public NeighbourGrid(List<PointCloudPoint> points)
    {
        m_Points = points;
        m_X0 = points.Min(p => p.X);
        m_Y0 = points.Min(p => p.Y);
        m_Z0 = points.Min(p => p.Z);
        double volume = Math.Max(points.Max(p => p.X) - m_X0, 1e-6) * Math.Max(points.Max(p => p.Y) - m_Y0, 1e-6) * Math.Max(points.Max(p => p.Z) - m_Z0, 1e-6);
        m_Cell = Math.Max(Math.Cbrt(volume * 4 / points.Count), 1e-6);
        for (int i = 0; i < points.Count; i++)
        {
            var key = Key(points[i]);
            if (!m_Cells.TryGetValue(key, out var list))
                m_Cells[key] = list = new List<int>();
            list.Add(i);
        }
    }

    private (int, int, int) Key(PointCloudPoint p) => ((int)Math.Floor((p.X - m_X0) / m_Cell), (int)Math.Floor((p.Y - m_Y0) / m_Cell), (int)Math.Floor((p.Z - m_Z0) / m_Cell));

    // The distances to the k nearest other points, searching shells of cells outwards until no nearer
    // point can be left.
    public List<double> NearestDistances(int index, int k)
    {
        PointCloudPoint p = m_Points[index];
        var (cx, cy, cz) = Key(p);
        var distances = new List<double>();
        for (int shell = 0; ; shell++)
        {
            for (int dx = -shell; dx <= shell; dx++)
                for (int dy = -shell; dy <= shell; dy++)
                    for (int dz = -shell; dz <= shell; dz++)
                    {
                        if (Math.Max(Math.Abs(dx), Math.Max(Math.Abs(dy), Math.Abs(dz))) != shell || !m_Cells.TryGetValue((cx + dx, cy + dy, cz + dz), out var list))
                            continue;
                        foreach (int j in list)
                        {
                            if (j == index)
                                continue;
                            PointCloudPoint q = m_Points[j];
                            distances.Add(Math.Sqrt((p.X - q.X) * (p.X - q.X) + (p.Y - q.Y) * (p.Y - q.Y) + (p.Z - q.Z) * (p.Z - q.Z)));
                        }
                    }
            distances.Sort();
            if ((distances.Count >= k && distances[k - 1] <= shell * m_Cell) || distances.Count == m_Points.Count - 1)
                return distances.Take(k).ToList();
        }
    }
}
