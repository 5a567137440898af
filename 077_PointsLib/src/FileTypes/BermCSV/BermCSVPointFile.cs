/*
 * Reads a comma-separated scan file into scanlines of 3D points. Each row gives x, y and z in its
 * first three fields and a scanline number in its fifth, and x and y are shifted by the scanner
 * position. Rows are parsed, sorted by scanline number, then cut into one list per number. Call
 * SetScannerPosition before Read for the offset to apply.
 */
using MathsLib;
using Point2dIdent = MathsLib.Vector2d;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using PointsLib;
using PointsLib.Localisation;
using PointsLib.FileTypes;
using UtilitiesLib;

namespace PointsLib.FileTypes.BermCSV
{
    [PointFileTypeAttribute(extension:".csv")]
    public class BermCSVPointFile 
    {
        private String m_Path;
        private FileInfo m_FileInfo;
        /// <summary>
        /// Offset added to every parsed X and Y. It starts at (0, 0), so points are unshifted
        /// unless SetScannerPosition is called.
        /// </summary>
        private Point2dIdent m_ScannerPosition;


        public string ScannerPosition => m_ScannerPosition.X.ToString() + "," + m_ScannerPosition.Y.ToString();

        public BermCSVPointFile(string path)
        {
            m_Path = path.IsNotNull(nameof(path));
            m_FileInfo = new FileInfo(path);
            m_ScannerPosition = new Vector2d(0, 0);
        }

        public void SetScannerPosition(double x, double y)
        {
            m_ScannerPosition = new Vector2d(x, y);
        }

        /// <summary>
        /// Read the contents of a textual file and return all points
        /// </summary>
        /// <returns>A nested list of scanlines. Each scanline is a sequential list of 3D points.</returns>
        public List<List<I3DCoordinate>> Read()
        {
            var points = new List<List<I3DCoordinate>>();

            try
            {
                // Fields are split on commas with no quoting, and the fourth field is never read.
                // For example, "1.5,2,3,9,4" with the scanner at (10, 20) gives X 11.5, Y 22, Z 3
                // on scanline 4.
                var records = File.ReadLines(m_Path)
                    .Select(
                        x =>
                        {
                            var split = x.Split(',');

                            return new BermCSVRecord(double.Parse(split[0], CultureInfo.InvariantCulture) + m_ScannerPosition.X,
                                                    double.Parse(split[1], CultureInfo.InvariantCulture) + m_ScannerPosition.Y,
                                                    double.Parse(split[2], CultureInfo.InvariantCulture),
                                                    int.Parse(split[4]));
                        })
                    .OrderBy(x => x.ScanLineNumber)
                    .ToList();

                var listLine = new List<I3DCoordinate>();
                // On an empty file First() throws, and the catch below turns that into a
                // FileFormatException.
                var lineNumber = records.First().ScanLineNumber;

                foreach (var record in records)
                {
                    // The records are sorted by scanline number, so each number forms one unbroken
                    // run. A change of number ends the current list and starts a new one.
                    if (lineNumber != record.ScanLineNumber)
                    {
                        points.Add(listLine);
                        listLine = new List<I3DCoordinate>();
                        lineNumber = record.ScanLineNumber;
                    }

                    listLine.Add(CoordinateFactory.Create3DCartesian(record.X, record.Y, record.Z));
                }

                // The loop only stores a list when the number changes, so the last run is added
                // here.
                if (listLine.Count > 0)
                {
                    points.Add(listLine);
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a short row, bad number text or an unreadable file, comes
                // out as this one exception with the cause kept inside.
                throw new FileFormatException(locals.FAILED_TO_READ_TEXTUAL_POINT_DATA, ex);
            }

            return points;
        }

        private class BermCSVRecord
        {
            public BermCSVRecord(double x, double y, double z, int scanLineNumber)
            {
                X = x;
                Y = y;
                Z = z;
                ScanLineNumber = scanLineNumber;
            }

            public double X { get; set; }

            public double Y { get; set; }

            public double Z { get; set; }

            public int ScanLineNumber { get; set; }
        }
    }
}
