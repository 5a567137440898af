/*
 * Reads and writes point clouds as CSV. Reading keeps no open stream: every read call parses the
 * file at FilePath into MaximumPointDTO rows through ReadMaxData, then projects those rows into
 * the requested point interface, returning null if parsing failed. Writing picks a DTO layout from
 * the interfaces the point type implements and hands the projected records to a
 * FlexibleCSVPointFile writer. CanReadFile and ReadFirstPoint use a FlexibleCSVPointFile reader
 * for the XYZ layout instead of the parsing path the read methods use.
 */
using PointsLib.DTO;
using PointsLib.FileTypes.FlexibleCSV;
using PointsLib.Monitoring;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Utilities.Extensions;
using UtilitiesLib.Logs;

namespace PointsLib.FileTypes.CSV
{
    /// <summary>
    /// Tags the class with the ".csv" extension through the PointFileType attribute.
    /// </summary>
    [PointFileType(".csv")]
    public class CSVPointFile: PointFile
    {
        const string s_LogSource = "CSVPointFile";

        public CSVPointFile(string path) : base(path)
        {
         
        }

        /// <summary>
        /// The finalizer calls Dispose(false), which does nothing here because no stream or other
        /// resource is held.
        /// </summary>
        ~CSVPointFile()
        {
            Dispose(false);
        }

        public override void OpenForReading()
        {
           //stream is opened when the data is read
        }

        public override void Close()
        {
            //no stream to close
        }

        #region Reading Functions

        /// <summary>
        /// These overloads forward a null progress callback, which ReadMaxData passes on to
        /// PointFileReader.TryReadCSV.
        /// </summary>
        public override IReadOnlyList<I3DCoordinate> Read(int maxPointCount = 0)
        {
            return Read(null, maxPointCount);
        }

        public override IReadOnlyList<I3DIntensityPoint> ReadWithIntensity(int maxPointCount = 0)
        {
            return ReadWithIntensity(null, maxPointCount);
        }

        public override IReadOnlyList<I3DIntenseTaggedPoint> ReadIntenseTaggedPoints(int maxPointCount = 0)
        {
            return ReadIntenseTaggedPoints(null, maxPointCount);
        }

        public override IReadOnlyList<ISICKScannerPoint3D> ReadSickScannerPoints(int maxPointCount = 0)
        {
            return ReadSickScannerPoints(null, maxPointCount);
        }

        #endregion
        #region Private Functions

        /// <summary>
        /// Parses the CSV into MaximumPointDTO rows. On failure the reader's message is logged as a
        /// warning and null is returned, and every read method hands that null back to its caller
        /// rather than throwing.
        /// </summary>
        private IReadOnlyList<MaximumPointDTO> ReadMaxData(string filePath, Action<double> progressCallback)
        {
            if (!PointFileReader.TryReadCSV<MaximumPointDTO>(filePath, out var data, out var msg, false, progressCallback))
            {
                Logger.Log(msg, s_LogSource, ApplicationLogType.Warning);
                return null;
            }

            return data;
        }

        #endregion

        protected override void Dispose(bool dispose_managed)
        {
            
        }

        /// <summary>
        /// Holds the union of fields the read methods project (coordinates, intensity, user data,
        /// scan line and echo number), so one parse serves every read variant.
        /// </summary>
        private class MaximumPointDTO
        {
            public double X
            {
                get;
                set;
            }

            public double Y
            {
                get;
                set;
            }

            public double Z
            {
                get;
                set;
            }

            public byte Intensity
            {
                get;
                set;
            }

            public byte UserData
            {
                get;
                set;
            }

            public int ScanLineNumber
            {
                get;
                set;
            }

            public int EchoNumber
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Always false: no read position is kept, since each read parses the file from the start.
        /// </summary>
        public override bool EOF()
        {
            return false;
        }

        #region File Writing Functions

        /// <summary>
        /// Picks the output layout by testing T against interfaces in a fixed order, and the first
        /// match wins: displaced, intensity-tagged, SICK scanner, intensity, then plain XYZ. A type
        /// implementing both IDisplacedPoint and I3DIntenseTaggedPoint is therefore written with
        /// Displacement from GetThickness, not with its Tag. The choice depends on T alone, not on
        /// each point's runtime type.
        /// </summary>
        public override void WriteFile<T>(I3DPointSet<T> points, string filePath)
        {
            if (typeof(T).CheckIfImplementsOrIsInterface(typeof(IDisplacedPoint)))
            {
                var writer = FlexibleCSVFactory<DisplacedPointDTO>.NewDisplacedPointCSVFile(filePath);
                // Select is lazy, so each point is converted only as the writer enumerates the
                // sequence.
                WriteFile(writer, points.Select(point =>
                {
                    var dpnt = point as IDisplacedPoint;

                    return new DisplacedPointDTO()
                    {
                        X = PointFormatter(dpnt.X),
                        Y = PointFormatter(dpnt.Y),
                        Z = PointFormatter(dpnt.Z),
                        Intensity = dpnt.Intensity,
                        Displacement = dpnt.GetThickness()
                    };
                }));
            }
            else if(typeof(T).CheckIfImplementsOrIsInterface(typeof(I3DIntenseTaggedPoint)))
            {
                var writer = FlexibleCSVFactory<IntensityTaggedPointDTO>.NewIntensityTaggedPointCSVFile(filePath);
                WriteFile(writer, points.Select(point =>
                {
                    var dpnt = point as I3DIntenseTaggedPoint;

                    return new IntensityTaggedPointDTO()
                    {
                        X = PointFormatter(dpnt.X),
                        Y = PointFormatter(dpnt.Y),
                        Z = PointFormatter(dpnt.Z),
                        Intensity = dpnt.Intensity,
                        UserData = dpnt.Tag
                    };
                }));
            }
            else if(typeof(T).CheckIfImplementsOrIsInterface(typeof(ISICKScannerPoint3D)))
            {
                var writer = FlexibleCSVFactory<SR50PointDTO>.NewSR50CSVFile(filePath);
                WriteFile(writer, points.Select(point =>
                {
                    var dpnt = point as ISICKScannerPoint3D;

                    return new SR50PointDTO()
                    {
                        X = PointFormatter(dpnt.X),
                        Y = PointFormatter(dpnt.Y),
                        Z = PointFormatter(dpnt.Z),
                        Intensity = dpnt.Intensity,
                        ScanLineNumber = dpnt.ScanLineNumber,
                        EchoNumber = dpnt.EchoNumber
                    };
                }));
            }
            else if(typeof(T).CheckIfImplementsOrIsInterface(typeof(I3DIntensityPoint)))
            {
                // Unlike the other branches, this one constructs the writer directly rather than
                // through FlexibleCSVFactory.
                var writer = new FlexibleCSVPointFile<IntensityPointDTO>(filePath, true);
                WriteFile(writer, points.Select(point =>
                {
                    // The cast to I3DIntensityPoint relies on the branch condition that T
                    // implements it.
                    return new IntensityPointDTO(PointFormatter(point.X), PointFormatter(point.Y), PointFormatter(point.Z), (point as I3DIntensityPoint).Intensity);
                }));
            }
            else
            {
                // Any other point type falls back to X, Y and Z only, so further data on the
                // points is not written.
                var writer = FlexibleCSVFactory<PointXYZDTO>.NewXYZCSVFile(filePath);
                WriteFile(writer, points.Select(point =>
                {
                    return new PointXYZDTO(PointFormatter(point.X), PointFormatter(point.Y), PointFormatter(point.Z));
                }));
            }
        }

        private void WriteFile<T>(FlexibleCSVPointFile<T> writer, IEnumerable<T> points)
        {
            writer.WriteFile(points);
        }
        #endregion

        /// <summary>
        /// Delegates to a FlexibleCSVPointFile reader set up for PointXYZDTO records, not to
        /// PointFileReader, which the read methods use.
        /// </summary>
        public override bool CanReadFile()
        {
            var reader = new FlexibleCSVPointFile<PointXYZDTO>(this.FilePath, true);
            return reader.CanReadFile();
        }

        /// <summary>
        /// Returns null when the reader yields no first point; otherwise only X, Y and Z of that
        /// record become a Cartesian coordinate.
        /// </summary>
        public override I3DCoordinate ReadFirstPoint()
        {
            var reader = new FlexibleCSVPointFile<PointXYZDTO>(this.FilePath, true);
            var pnt = reader.ReadFirstPoint();
            if (pnt == null)
                return null;
            return CoordinateFactory.Create3DCartesian(pnt.X, pnt.Y, pnt.Z);
        }

        #region Reading Functions

        /// <summary>
        /// Builds plain coordinates from X, Y and Z of each parsed row, and the other parsed fields
        /// are dropped.
        /// </summary>
        public override IReadOnlyList<I3DCoordinate> Read(Action<double> progressCallback, int maxPointCount = 0)
        {
            var data = ReadMaxData(FilePath, progressCallback);
            if (data == null)
                return null;

            return data.Select(x => CoordinateFactory.Create3DCartesian(x.X, x.Y, x.Z)).ToList();
        }
         
        public override IReadOnlyList<I3DIntensityPoint> ReadWithIntensity(Action<double> progressCallback, int maxPointCount = 0)
        {
            var data = ReadMaxData(FilePath, progressCallback);
            if (data == null)
                return null;

            return data.Select(x => CoordinateFactory.CreateIntensity3DCartesian(x.X, x.Y, x.Z, x.Intensity)).ToList();
        }

        /// <summary>
        /// Always throws, so callers needing 16-bit intensity must use another file type.
        /// </summary>
        public override IReadOnlyList<I3D16BitIntensityPoint> ReadWithIntensity16(Action<double> progressCallback, int maxPointCount = 0)
        {
            throw new NotImplementedException("16 bit intensity reading not implemented for CSV files.");
        }

        /// <summary>
        /// The UserData byte becomes the point's tag, mirroring the write path, which stores Tag in
        /// UserData.
        /// </summary>
        public override IReadOnlyList<I3DIntenseTaggedPoint> ReadIntenseTaggedPoints(Action<double> progressCallback, int maxPointCount = 0)
        {
            var data = ReadMaxData(FilePath, progressCallback);
            if (data == null)
                return null;

            return data.Select(x => CoordinateFactory.CreateIntensity3DCartesian(x.X, x.Y, x.Z, x.Intensity, x.UserData)).ToList();
        }

        /// <summary>
        /// The factory receives EchoNumber before ScanLineNumber; both are int, so a swapped order
        /// would still compile.
        /// </summary>
        public override IReadOnlyList<ISICKScannerPoint3D> ReadSickScannerPoints(Action<double> progressCallback, int maxPointCount = 0)
        {
            var data = ReadMaxData(FilePath, progressCallback);
            if (data == null)
                return null;

            return data.Select(x => CoordinateFactory.CreateSR50PointCartesian(x.X, x.Y, x.Z, x.Intensity, x.EchoNumber, x.ScanLineNumber)).ToList();
        }

        #endregion
        #region Flexible CSV Writing


        /// <summary>
        /// Builds the same record as the first WriteFile branch; the point must implement
        /// IDisplacedPoint, otherwise the as-cast yields null and reading dpnt.X throws a
        /// NullReferenceException.
        /// </summary>
        private DisplacedPointDTO CreateDisplacedPointDTORecord<T>(T point) where T: I3DCoordinate
        {
            var dpnt = point as IDisplacedPoint;

            return new DisplacedPointDTO()
            {
                X = PointFormatter(dpnt.X),
                Y = PointFormatter(dpnt.Y),
                Z = PointFormatter(dpnt.Z),
                Intensity = dpnt.Intensity,
                Displacement = dpnt.GetThickness()
            };
        }

        /// <summary>
        /// Same record as the intensity-tagged WriteFile branch; the point must implement
        /// I3DIntenseTaggedPoint for the as-cast to be non-null.
        /// </summary>
        private IntensityTaggedPointDTO CreateIntensityTaggedPointDTORecord<T>(T point) where T: I3DCoordinate
        {
            var dpnt = point as I3DIntenseTaggedPoint;

            return new IntensityTaggedPointDTO()
            {
                X = PointFormatter(dpnt.X),
                Y = PointFormatter(dpnt.Y),
                Z = PointFormatter(dpnt.Z),
                Intensity = dpnt.Intensity,
                UserData = dpnt.Tag
            };
        }

        /// <summary>
        /// Same record as the SICK scanner WriteFile branch; the point must implement
        /// ISICKScannerPoint3D for the as-cast to be non-null.
        /// </summary>
        private SR50PointDTO CreateSR50PointDTORecord<T>(T point) where T: I3DCoordinate
        {
            var dpnt = point as ISICKScannerPoint3D;

            return new SR50PointDTO()
            {
                X = PointFormatter(dpnt.X),
                Y = PointFormatter(dpnt.Y),
                Z = PointFormatter(dpnt.Z),
                Intensity = dpnt.Intensity,
                ScanLineNumber = dpnt.ScanLineNumber,
                EchoNumber = dpnt.EchoNumber
            };
        }

        /// <summary>
        /// Requires the point to implement I3DIntensityPoint; the coordinates come through the
        /// I3DCoordinate constraint.
        /// </summary>
        private IntensityPointDTO CreateIntensityPointDTORecord<T>(T point) where T : I3DCoordinate
        {
            return new IntensityPointDTO(PointFormatter(point.X), PointFormatter(point.Y), PointFormatter(point.Z), (point as I3DIntensityPoint).Intensity);
        }

        /// <summary>
        /// Only the three coordinates go into the record, each passed through PointFormatter.
        /// </summary>
        private PointXYZDTO CreateXYZDTORecord<T>(T point) where T : I3DCoordinate
        {
            return new PointXYZDTO(PointFormatter(point.X), PointFormatter(point.Y), PointFormatter(point.Z));
        }
        #endregion
    }
}
