/*
 * Reads and writes .3dp point files, a little-endian binary layout of a header, an Int32 record
 * count and fixed-size records of three doubles, with one trailing intensity byte when the header
 * version is 2. OpenForReading must run first, because every read goes through the BinaryReader it
 * builds on the shared FileStream. Each Read variant calls ReadHeader, which seeks back to offset
 * 0, so reads can repeat on one open file. The tagged and scanner variants are built from
 * ReadWithIntensity's result, which gives version 0 and 1 points intensity 0. WriteFile opens its
 * own stream and picks version 1 or 2 from the point type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PointsLib.FileTypes.ThreeDP;
using Utilities.Extensions;

namespace PointsLib.FileTypes.ThreeDP
{
    [PointFileType(".3dp")]
    public sealed class ThreeDPPointFile : PointFile
    {
        /// <summary>
        /// Written as the first Int32 of every file WriteFile produces; ReadHeader only needs the
        /// first Int32 to be negative to treat the header as versioned.
        /// </summary>
        private const int IDENTIFIER = -284766232;

        private const int s_DefaultPointTestIndex = 5;

        /// <summary>
        /// Version 1 records hold only X, Y and Z as doubles, 24 bytes each.
        /// </summary>
        private const int s_VersionWithoutIntensity = 1;

        /// <summary>
        /// Version 2 records add one intensity byte after Z, 25 bytes each.
        /// </summary>
        private const int s_VersionWithIntensity = 2;

        /// <summary>
        /// Created by OpenForReading and shared by both readers below; Close closes only this
        /// stream.
        /// </summary>
        private FileStream m_FileStream;

        private BinaryReader m_BinaryReader;

        private StreamReader m_StreamReader;

        public ThreeDPPointFile(string path)
            : base(path)
        {
        }

        ~ThreeDPPointFile()
        {
            // Passing false means the finalizer releases nothing; the readers and stream are
            // disposed only through Dispose(true).
            Dispose(false);
        }

        public override void Close()
        {
            m_FileStream.Close();
        }

        /// <summary>
        /// Disposes the binary reader, stream reader and file stream in that order, skipping any
        /// that OpenForReading never created.
        /// </summary>
        protected override void Dispose(bool dispose_managed)
        {
            if (dispose_managed)
            {
                DisposeIfNotNull(m_BinaryReader);
                DisposeIfNotNull(m_StreamReader);
                DisposeIfNotNull(m_FileStream);
            }
        }

        private void DisposeIfNotNull(IDisposable disposable)
        {
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        public override bool EOF()
        {
            // True once the position reaches or passes the length; needs an open stream.
            return m_FileStream.Position >= m_FileStream.Length;
        }

        public override void OpenForReading()
        {
            // Throws before anything is created, so the fields stay unset on a missing path;
            // FileShare.Read lets other readers open the file at the same time.
            if (!File.Exists(FilePath))
            {
                throw new FileNotFoundException("File not Found");
            }
            m_FileStream = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            m_StreamReader = new StreamReader(m_FileStream);
            m_BinaryReader = new BinaryReader(m_FileStream);
        }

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

        /// <summary>
        /// Reads every record and returns each skipFactor-th one; version 2 records keep their
        /// intensity, version 0 and 1 records come back as bare coordinates.
        /// </summary>
        public override IReadOnlyList<I3DCoordinate> Read(Action<double> progressCallback, int maxPointCount = 0)
        {
            IThreeDPHeader header = ReadHeader();
            // The record count sits right after the header, where ReadHeader leaves the stream; it
            // and maxPointCount go to CalculateSkipFactor as unsigned values.
            int recordCount = m_BinaryReader.ReadInt32();
            uint skipFactor = CalculateSkipFactor((uint)recordCount, (uint)maxPointCount);
            if (header.Version == 2)
            {
                return Read3DPointsWithIntensity(m_BinaryReader, recordCount, skipFactor, progressCallback);
            }
            return Read3DPoints(m_BinaryReader, recordCount, skipFactor, progressCallback);
        }

        public override IReadOnlyList<I3DIntensityPoint> ReadWithIntensity(Action<double> progressCallback, int maxPointCount = 0)
        {
            IThreeDPHeader header = ReadHeader();
            int recordCount = m_BinaryReader.ReadInt32();
            uint skipFactor = CalculateSkipFactor((uint)recordCount, (uint)maxPointCount);
            if (header.Version == 2)
            {
                return Read3DPointsWithIntensity(m_BinaryReader, recordCount, skipFactor, progressCallback);
            }
            // Files without intensity still satisfy this method: each point is rebuilt with
            // intensity 0.
            return (from x in Read3DPoints(m_BinaryReader, recordCount, skipFactor, progressCallback)
                select CoordinateFactory.CreateIntensity3DCartesian(x.X, x.Y, x.Z, 0)).ToList();
        }

        public override IReadOnlyList<I3D16BitIntensityPoint> ReadWithIntensity16(Action<double> progressCallback, int maxPointCount = 0)
        {
            throw new NotImplementedException("16 bit intensity reading not implemented for 3DP files.");
        }

        public override IReadOnlyList<I3DIntenseTaggedPoint> ReadIntenseTaggedPoints(Action<double> progressCallback, int maxPointCount = 0)
        {
            // Each intensity point gains a fifth argument of 0; the whole list is read before the
            // projection runs.
            return (from x in ReadWithIntensity(progressCallback, maxPointCount)
                select CoordinateFactory.CreateIntensity3DCartesian(x.X, x.Y, x.Z, x.Intensity, 0)).ToList();
        }

        public override IReadOnlyList<ISICKScannerPoint3D> ReadSickScannerPoints(Action<double> progressCallback, int maxPointCount = 0)
        {
            // Same as the tagged variant, but two extra zeros are passed to
            // CreateSR50PointCartesian.
            return (from x in ReadWithIntensity(progressCallback, maxPointCount)
                select CoordinateFactory.CreateSR50PointCartesian(x.X, x.Y, x.Z, x.Intensity, 0, 0)).ToList();
        }

        /// <summary>
        /// Creates or truncates filePath, writes the header, an Int32 point count and then each
        /// point in iteration order; version 2 is chosen when T is or implements I3DIntensityPoint,
        /// otherwise version 1 with three coordinates per point.
        /// </summary>
        public override void WriteFile<T>(I3DPointSet<T> points, string filePath)
        {
            Action<BinaryWriter, T> writeAction;
            FileStream output = new FileStream(filePath, FileMode.Create);
            BinaryWriter writer = new BinaryWriter(output);
            if (typeof(T).CheckIfImplementsOrIsInterface(typeof(I3DIntensityPoint)))
            {
                writeAction = WriteIntensityPoint;
                writeHeader(writer, 2);
            }
            else
            {
                writeAction = WritePoint;
                writeHeader(writer, 1);
            }
            // The count is written before the points, and readers use it to know how many records
            // follow, so it must equal the number of points Iterate visits.
            writer.Write(points.Count());
            points.Iterate(delegate (T pt)
            {
                writeAction(writer, pt);
            });
            // Closing the writer also flushes buffered bytes and closes the FileStream.
            writer.Close();
        }

        private void WriteIntensityPoint<T>(BinaryWriter writer, T point)
        {
            // T is unconstrained here, so the cast checks that the point actually carries
            // intensity.
            var intensityPoint = point as I3DIntensityPoint;
            if (intensityPoint is null)
            {
                throw new ArgumentException("Don't use this method with a point without intensity.");
            }

            writer.Write(PointFormatter(intensityPoint.X));
            writer.Write(PointFormatter(intensityPoint.Y));
            writer.Write(PointFormatter(intensityPoint.Z));
            writer.Write(intensityPoint.Intensity);
        }

        private void WritePoint<T>(BinaryWriter writer, T point) where T : I3DCoordinate
        {
            writer.Write(PointFormatter(point.X));
            writer.Write(PointFormatter(point.Y));
            writer.Write(PointFormatter(point.Z));
        }

        private IReadOnlyList<I3DCoordinate> Read3DPoints(BinaryReader reader, int recordCount, uint skipFactor, Action<double> progressCallback)
        {
            // Every record is read in order because the filter runs on the results of the Select
            // that calls ReadRecord, so the stream always passes all recordCount records and only
            // the index test decides what is kept. With 10 records and skipFactor 3, indices 0, 3,
            // 6 and 9 are kept.
            List<I3DCoordinate> points = (from x in (from i in Enumerable.Range(0, recordCount)
                        select ReadRecord(i)).Where(delegate (I3DCoordinate x, int i)
                    {
                        return i % skipFactor == 0L;
                    })
                select x).ToList();
            ClearProgress();
            return points;
            I3DCoordinate ReadRecord(int index)
            {
                double x = reader.ReadDouble();
                double y = reader.ReadDouble();
                double z = reader.ReadDouble();
                // Progress is reported for each record read, kept or not.
                ReportProgress(progressCallback, recordCount, index);
                return CoordinateFactory.Create3DCartesian(x, y, z);
            }
        }

        private IReadOnlyList<I3DIntensityPoint> Read3DPointsWithIntensity(BinaryReader reader, int recordCount, uint skipFactor, Action<double> progressCallback)
        {
            // Same read-all-then-filter pass as Read3DPoints, over 25-byte records.
            List<I3DIntensityPoint> points = (from x in (from i in Enumerable.Range(0, recordCount)
                        select ReadRecord(i)).Where(delegate (I3DIntensityPoint x, int i)
                    {
                        return i % skipFactor == 0L;
                    })
                select x).ToList();
            ClearProgress();
            return points;
            I3DIntensityPoint ReadRecord(int index)
            {
                double x = reader.ReadDouble();
                double y = reader.ReadDouble();
                double z = reader.ReadDouble();
                byte intensity = reader.ReadByte();
                ReportProgress(progressCallback, recordCount, index);
                return CoordinateFactory.CreateIntensity3DCartesian(x, y, z, intensity);
            }
        }

        private void writeHeader(BinaryWriter writer, int version)
        {
            // Writes the Int32 marker, the Int32 version and the current local time as a
            // DateTime.ToBinary Int64; WriteFile writes the record count after this.
            writer.Write(IDENTIFIER);
            writer.Write(version);
            writer.Write(DateTime.Now.ToBinary());
        }

        public IThreeDPHeader ReadHeader()
        {
            // Seeking to 0 makes this work from any stream position.
            m_BinaryReader.BaseStream.Seek(0L, SeekOrigin.Begin);
            int headerValue = m_BinaryReader.ReadInt32();
            // A first Int32 of zero or more selects the version 0 layout; a negative one is taken
            // as the marker, and the next Int32 picks version 1 or 2, any other value throwing
            // FileFormatException. The stream is left just before the record count.
            if (headerValue >= 0)
            {
                return ThreeDPHeader.ReadVersion0(m_BinaryReader);
            }
            headerValue = m_BinaryReader.ReadInt32();
            return headerValue switch
            {
                1 => ThreeDPHeader.ReadVersion1(m_BinaryReader),
                2 => ThreeDPHeader.ReadVersion2(m_BinaryReader),
                _ => throw new FileFormatException(),
            };
        }

        public override bool CanReadFile()
        {
            // Probes the file by parsing the header, the count and at most the first five records;
            // any exception, including running past the end, yields false. The finally block
            // closes the stream either way, so OpenForReading must be called again before further
            // reads.
            try
            {
                IThreeDPHeader threeDPHeader = ReadHeader();
                int recordCount = m_BinaryReader.ReadInt32();
                // Files with fewer than five records have all of them checked; a negative count
                // makes Enumerable.Range throw, which is caught as false.
                int count = ((recordCount >= 5) ? 5 : recordCount);

                (from i in Enumerable.Range(0, count)
                    select ReadRecord()).ToList();
                return true;

                I3DCoordinate ReadRecord() {
                    double x = m_BinaryReader.ReadDouble();
                    double y = m_BinaryReader.ReadDouble();
                    double z = m_BinaryReader.ReadDouble();
                    return CoordinateFactory.Create3DCartesian(x, y, z);
                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                Close();
            }
        }

        public override I3DCoordinate ReadFirstPoint()
        {
            // Reads only the first record's coordinates, ignoring any intensity byte, and returns
            // null when the count is zero or negative; the stream is left open.
            ReadHeader();
            if (m_BinaryReader.ReadInt32() > 0)
            {
                double x = m_BinaryReader.ReadDouble();
                double y = m_BinaryReader.ReadDouble();
                double z = m_BinaryReader.ReadDouble();
                return CoordinateFactory.Create3DCartesian(x, y, z);
            }
            return null;
        }
    }
}
