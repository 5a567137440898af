using laszip.net;
using MathsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Utilities;
using Utilities.Extensions;
using UtilitiesLib.Extensions;
using PointsLib.Monitoring;

namespace PointsLib.FileTypes.LAS
{

    /// <summary>
    /// Registers this reader for the ".las" extension; a ".laz" path passed to the constructor only
    /// changes the compression flag used by the reader and writer.
    /// </summary>
    [PointFileType(".las")]
    /// <summary>
    /// LAS laserscanning file reader.
    /// </summary>
    public class LASPointFile : PointFile, IDisposable
    {
        #region Fields

        /// <summary>
        /// Written into all three header scale factors, so stored coordinates keep four decimal
        /// places; for example 12.34567 is stored as 123457 units and reads back as 12.3457.
        /// </summary>
        private const double s_ScaleFactor = 0.0001d;

        private FileStream m_FileStream;

        /// <summary>
        /// If not compressed the file will be a .las if compressed
        /// it will be in .laz format (laszip format) - however parsing the .laz file is
        /// not yet supported - as such, only .las are preffered
        /// </summary>
        protected bool m_IsCompressed = false;

        laszip_dll m_LasReader;

        /// <summary>
        /// Header reference used when writing.
        /// </summary>
        private laszip_header m_TheHeader;

        /// <summary>
        /// The file name.
        /// </summary>
        private string m_FileName;

        /// <summary>
        /// Whether the end of file has been reached
        /// </summary>
        private bool m_eof;

        /// <summary>
        /// These offsets and scales come from the header captured when a read opens, or from
        /// whatever header was last assigned, so they hold nothing useful before the first read.
        /// </summary>
        private double XOffSet => m_TheHeader.x_offset;
        private double YOffSet => m_TheHeader.y_offset;
        private double ZOffSet => m_TheHeader.z_offset;

        private double XScale => m_TheHeader.x_scale_factor;
        private double YScale => m_TheHeader.y_scale_factor;
        private double ZScale => m_TheHeader.z_scale_factor;

        /// <summary>
        /// Extra per-point attributes, written both as header records and as bytes on every point;
        /// WriteFile clears the list first, so attributes added beforehand do not survive into the
        /// write.
        /// </summary>
        private List<LasExtraBytesAttribute> m_ExtraBytesAttributes = new List<LasExtraBytesAttribute>();

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor takes the file name as parameter.
        /// </summary>
        /// <param name="fileName">File name of the LAS file to read</param>
        public LASPointFile(string fileName)
            : base(fileName)
        {
            // The extension check is case-sensitive, so a file ending in ".LAZ" is treated as
            // uncompressed.
            m_FileName = fileName;
            // Check if the file is compressed LAS or LAZ => if bool is TRUE it is the compressed file type LAZ
            m_IsCompressed = fileName.EndsWith(".laz") ? true : false;
        }

        #endregion Constructors

        #region PointFile Support        

        /// <summary>
        /// Setup a LAS file so that it is ready to read into memory
        /// </summary>
        public override void OpenForReading()
        {
            // The stream is opened here and handed to laszip on every read; GetAllPoints closes
            // the laszip reader after each pass, but the stream itself is released only in Close.
            m_LasReader = new laszip_dll();
            m_FileStream = new FileStream(m_FileName, FileMode.Open, FileAccess.Read, FileShare.Read);

            // FileStream with FileMode.Open has already thrown for a missing file, so this check
            // only matters if the file vanishes right after it is opened.
            if (!File.Exists(this.FilePath))
            {
                throw new FileNotFoundException("File not Found");
            }
            m_eof = false;
        }

        /// <summary>
        /// True if the End of the file has been reached
        /// </summary>
        /// <returns></returns>
        public override bool EOF()
        {
            return m_eof;
        }

        /// <summary>
        /// Closes the reader file stream this object wraps
        /// </summary>
        public override void Close()
        {
            //PointFile is not entirely accurate in this instance. The object
            //may report itself as not fully being closed until the finaliser has moved between
            //generations.
            this.m_FileStream.Close();
            this.m_FileStream.Dispose();
            // laszip_clean resets the reader state; the reader is then set to null, so a later
            // OpenForReading must come before any further read.
            this.m_LasReader.laszip_clean();
            this.m_LasReader = null;
        }

        /// <summary>
        /// Writes points to a LAS file
        /// </summary>
        /// <typeparam name="T">Type of points to write</typeparam>
        /// <param name="points">List of points to write out</param>
        /// <param name="filePath">File path to write to</param>
        public override void WriteFile<T>(I3DPointSet<T> points, string filePath)
        {
            // Clears attributes left over from an earlier write, so one instance can write several
            // files without the extra-byte records piling up.
            ClearAttributes();
            laszip_dll lasWriter = new laszip_dll();
            // Starts the writer from a clean state so no header or VLR values carry over into this
            // file.
            lasWriter.laszip_clean();
            // An empty point set writes nothing and creates no file, because the header bounds
            // need Min/Max, and those throw on an empty sequence.
            if (points.Count > 0)
            {
                if (typeof(T).CheckIfImplementsOrIsInterface(typeof(IDisplacedPoint)))
                {
                    // Displaced points get their thickness stored as an extra-bytes attribute;
                    // this has to be registered before the header and VLRs are built so the record
                    // length includes it.
                    AddAttribute<IDisplacedPoint>("Displacement", "Displacement", x => x.GetThickness());
                }
                // The order matters: the header sets the base record length, and AddExtraBytesVlrs
                // then adds each attribute's byte size on top of it.
                PrepareLASHeader(lasWriter, points);
                AddExtraBytesVlrs(lasWriter);
                WriteFile(lasWriter, points, filePath);
            }
        }

        /// <summary>
        /// Registers a per-point value that will be written as LAS extra bytes; it only takes
        /// effect for points of type T when AddPointToFile runs.
        /// </summary>
        public void AddAttribute<T>(string name, string description, Func<T, double> propertyMapping) where T : I3DCoordinate
        {
            m_ExtraBytesAttributes.Add(new LasExtraBytesAttribute<T>(name, propertyMapping, description));
        }

        public void ClearAttributes()
        {
            m_ExtraBytesAttributes.Clear();
        }

        private void WriteFile<T>(laszip_dll lasWriter, I3DPointSet<T> points, string path) where T : I3DCoordinate
        {
            // laszip returns 0 on success; any other value leaves the writer unopened, and
            // laszip_get_error gives the reason.
            if (lasWriter.laszip_open_writer(path, m_IsCompressed) == 0)
            {
                // The checks run from the most specific type to the least, because an
                // IDisplacedPoint is also an intensity point; reordering them would lose data.
                if (typeof(T).CheckIfImplementsOrIsInterface(typeof(IDisplacedPoint)))
                {
                    AddIntensityPointsToLASFile(lasWriter, (I3DPointSet<IDisplacedPoint>)points);
                }
                else if (typeof(T).CheckIfImplementsOrIsInterface(typeof(I3DIntenseTaggedPoint)))
                {
                    this.AddPointsToLASFile(lasWriter, (I3DPointSet<I3DIntenseTaggedPoint>)points);
                }
                else if (typeof(T).CheckIfImplementsOrIsInterface(typeof(I3DIntensityPoint)))
                {
                    this.AddIntensityPointsToLASFile(lasWriter, (I3DPointSet<I3DIntensityPoint>)points);
                }
                else
                {
                    this.AddPointsToLASFile(lasWriter, (I3DPointSet<I3DCoordinate>)points);
                }
            }
            else
            {
                throw new Exception("LAS File Writing Failed reason: " + lasWriter.laszip_get_error());
            }

            // Closing the writer flushes the points and header to disk, so a failure here means
            // the file on disk is incomplete.
            if (lasWriter.laszip_close_writer() != 0)
            {
                throw new Exception("LAS File Writing Failed reason: " + lasWriter.laszip_get_error());

            }

            lasWriter = null;
        }

        private void AddPointsToLASFile(laszip_dll lasWriter, I3DPointSet<I3DCoordinate> points)
        {
            this.AddPointsToLASFile(lasWriter, points, (writer, point) =>
            {
                this.AddPointToFile(writer, point);
            });
        }

        private void AddPointsToLASFile(laszip_dll lasWriter, I3DPointSet<I3DIntenseTaggedPoint> points)
        {
            this.AddPointsToLASFile(lasWriter, points, (writer, point) =>
            {
                this.AddPointToFile(writer, point);
                // Intensity and tag are set after AddPointToFile because that call only sets
                // coordinates, classification, source ID and extra bytes.
                lasWriter.point.intensity = point.Intensity;
                lasWriter.point.user_data = point.Tag;
            });
        }

        private void AddIntensityPointsToLASFile<T>(laszip_dll lasWriter, I3DPointSet<T> points) where T : I3DIntensityPoint
        {
            this.AddPointsToLASFile(lasWriter, points, (writer, point) =>
            {
                this.AddPointToFile(writer, point);
                lasWriter.point.intensity = point.Intensity;
            });
        }

        private void AddPointsToLASFile<T>(laszip_dll lasWriter, I3DPointSet<T> points, Action<laszip_dll, T> writeFunction) where T : I3DCoordinate
        {
            foreach (T point in points)
            {
                writeFunction(lasWriter, point);

                // Each point is written straight away from the shared laszip point buffer, so the
                // write function has to fill every field it needs before this call.
                if (lasWriter.laszip_write_point() != 0)
                {
                    throw new Exception("LAS Point Writing Failed reason: " + lasWriter.laszip_get_error());
                }
            }
        }

        private void AddPointToFile<T>(laszip_dll lasWriter, T point) where T : I3DCoordinate
        {
            //Reference function pointer simplifys calling and reduces if checks to a simple one off type check
            double[] data = new double[3];
            // The coordinates are shaped by PointFormatter before laszip quantises them using the
            // header scale and offset.
            data[0] = PointFormatter(point.X);
            data[1] = PointFormatter(point.Y);
            data[2] = PointFormatter(point.Z);
            lasWriter.laszip_set_coordinates(data);
            lasWriter.point.classification = 0;
            lasWriter.point.point_source_ID = 0;
            // The foreach casts each attribute to LasExtraBytesAttribute<T>, so an attribute
            // registered for a different point type throws an InvalidCastException here. When
            // several attributes exist, each pass overwrites the last one's extra bytes.
            foreach (LasExtraBytesAttribute<T> attribute in m_ExtraBytesAttributes)
            {
                lasWriter.point.num_extra_bytes = attribute.DataByteSize;
                lasWriter.point.extra_bytes = attribute.PointDataMapping(point);
            }
        }

        /// <summary>
        /// Yields a lazily evaluated sequence of all points found in this point file.
        /// </summary>
        /// <param name="progressCallback">Delegate called by the reader with progress notifications</param>
        /// <param name="maxPointCount">Limit on the maximum point count to read. 
        /// 0 = read all points. If non-zero, points will be distributed evenly across the 
        /// area covered by the point cloud.</param>
        /// <returns>Lazy sequence of points which may or may not be read at the point of calling this method</returns>
        /// <exception cref="IOException">Thrown when an IO error occurs while reading the file for reading.</exception>
        public override IReadOnlyList<I3DCoordinate> Read(Action<double> progressCallback, int maxPointCount = 0)
        {
            // Converts stored integers to world units as raw * scale + offset; for example raw
            // 123457 with scale 0.0001 and offset 500 gives 512.3457.
            Func<I3DCoordinate> getAllPoints = () => 
            CoordinateFactory.Create3DCartesian((m_LasReader.point.X * this.XScale) + this.XOffSet,
            (m_LasReader.point.Y * this.YScale) + this.YOffSet,
            (m_LasReader.point.Z * this.ZScale) + this.ZOffSet);

                // The builder reads the current laszip point buffer, so it is only valid when
                // called straight after laszip_read_point inside GetAllPoints.
                return this.GetAllPoints(getAllPoints, maxPointCount, progressCallback);
        }
            
        /// <summary>
        /// Yields a lazily evaluated sequence of all points found in this point file. The point type in this case is intensity Cartesian 3D
        /// </summary>
        /// <param name="progressCallback">Delegate called by the reader with progress notifications</param>
        /// <param name="maxPointCount">Limit on the maximum point count to read. 
        /// 0 = read all points. If non-zero, points will be distributed evenly across the 
        /// area covered by the point cloud.</param>
        /// <returns>Lazy sequence of intensity points which may or may not be read at the point of calling this method</returns>
        public override IReadOnlyList<I3DIntensityPoint> ReadWithIntensity(Action<double> progressCallback, int maxPointCount = 0)
        {
            // Casting the 16-bit LAS intensity to byte keeps only the low 8 bits;
            // ReadWithIntensity16 keeps the full value.
            Func<I3DIntensityPoint> getAllPoints = () =>
                CoordinateFactory.CreateIntensity3DCartesian((this.m_LasReader.point.X * this.XScale) + this.XOffSet,
                (m_LasReader.point.Y * this.YScale) + this.YOffSet,
                (m_LasReader.point.Z * this.ZScale) + this.ZOffSet,
                (byte)m_LasReader.point.intensity);

            return this.GetAllPoints(getAllPoints, maxPointCount, progressCallback);
        }

        /// <summary>
        /// Yields a lazily evaluated sequence of all points found in this point file. The point type in this case is intensity Cartesian 3D
        /// </summary>
        /// <param name="progressCallback">Delegate called by the reader with progress notifications</param>
        /// <param name="maxPointCount">Limit on the maximum point count to read. 
        /// 0 = read all points. If non-zero, points will be distributed evenly across the 
        /// area covered by the point cloud.</param>
        /// <returns>Lazy sequence of intensity points which may or may not be read at the point of calling this method</returns>
        public override IReadOnlyList<I3D16BitIntensityPoint> ReadWithIntensity16(Action<double> progressCallback, int maxPointCount = 0)
        {
            Func<I3D16BitIntensityPoint> getAllPoints = () =>
                CoordinateFactory.Create16BitIntensity3DCartesian((this.m_LasReader.point.X * this.XScale) + this.XOffSet,
                (m_LasReader.point.Y * this.YScale) + this.YOffSet,
                (m_LasReader.point.Z * this.ZScale) + this.ZOffSet,
                (ushort)m_LasReader.point.intensity);

            return this.GetAllPoints(getAllPoints, maxPointCount, progressCallback);
        }

        /// <summary>
        /// Yields a lazily evaluated sequence of all points found in this point file. The point type in this case is intense group tagging Cartesian 3D.
        /// </summary>
        /// <param name="progressCallback">Delegate called by the reader with progress notifications</param>
        /// <param name="maxPointCount">Limit on the maximum point count to read. 
        /// 0 = read all points. If non-zero, points will be distributed evenly across the 
        /// area covered by the point cloud.</param>
        /// <returns>Lazy sequence of intensity tagged points which may or may not be read at the point of calling this method</returns>
        public override IReadOnlyList<I3DIntenseTaggedPoint> ReadIntenseTaggedPoints(Action<double> progressCallback, int maxPointCount = 0)
        {
            Func<I3DIntenseTaggedPoint> getAllPoints = () =>
                CoordinateFactory.CreateIntensity3DCartesian((this.m_LasReader.point.X * this.XScale) + this.XOffSet,
                (m_LasReader.point.Y * this.YScale) + this.YOffSet,
                (m_LasReader.point.Z * this.ZScale) + this.ZOffSet,
                (byte)m_LasReader.point.intensity,
                m_LasReader.point.user_data);

            return this.GetAllPoints(getAllPoints, maxPointCount, progressCallback);
        }

        /// <summary>
        /// Yields a lazily evaluated sequence of all points found in this point file. The point type in this case is intensity Cartesian 3D
        /// </summary>
        /// <param name="progressCallback">Delegate called by the reader with progress notifications</param>
        /// <param name="maxPointCount">Limit on the maximum point count to read. 
        /// 0 = read all points. If non-zero, points will be distributed evenly across the 
        /// area covered by the point cloud.</param>
        /// <returns>Lazy sequence of SICK scanner points which may or may not be read at the point of calling this method</returns>
        public override IReadOnlyList<ISICKScannerPoint3D> ReadSickScannerPoints(Action<double> progressCallback, int maxPointCount = 0)
        {
            // The return number is passed as the echo number, and the final argument is always 0
            // because LAS carries no scan-line value here.
            Func<ISICKScannerPoint3D> getAllPoints = () =>
                CoordinateFactory.CreateSR50PointCartesian((this.m_LasReader.point.X * this.XScale) + this.XOffSet,
                (m_LasReader.point.Y * this.YScale) + this.YOffSet,
                (m_LasReader.point.Z * this.ZScale) + this.ZOffSet,
                (byte)m_LasReader.point.intensity,
                m_LasReader.point.return_number,
                0);

            return this.GetAllPoints(getAllPoints, maxPointCount, progressCallback);
        }

        /// <summary>
        /// Yields a lazy sequence of all points found in this point file.
        /// </summary>
        /// <param name="maxPointCount">Limit on the maximum point count to read. 
        /// 0 = read all points. If non-zero, points will be distributed evenly across the 
        /// area covered by the point cloud. </param>
        /// <returns>Lazy sequence of points which may or may not be read at the point of calling this method.</returns>
        /// <exception cref="IOException">Thrown when an IO error occurs while reading the file for reading.</exception>
        public override IReadOnlyList<I3DCoordinate> Read(int maxPointCount = 0)
        {
            return this.Read(null, maxPointCount);
        }

        /// <summary>
        /// Yields a lazily evaluated sequence of all points found in this point file. The point type in this case is intensity Cartesian 3D
        /// </summary>
        /// <param name="maxPointCount">Limit on the maximum point count to read. 
        /// 0 = read all points. If non-zero, points will be distributed evenly across the 
        /// area covered by the point cloud. </param>
        /// <returns>Lazy sequence of intensity points which may or may not be read at the point of calling this method</returns>
        public override IReadOnlyList<I3DIntensityPoint> ReadWithIntensity(int maxPointCount = 0)
        {
            return this.ReadWithIntensity(null, maxPointCount);
        }

        /// <summary>
        /// Yields a lazily evaluated sequence of all points found in this point file. The point type in this case is intense group tagging Cartesian 3D.
        /// </summary>
        /// <param name="maxPointCount">Limit on the maximum point count to read. 
        /// 0 = read all points. If non-zero, points will be distributed evenly across the 
        /// area covered by the point cloud. </param>
        /// <returns>Lazy sequence of intensity tagged points which may or may not be read at the point of calling this method</returns>
        public override IReadOnlyList<I3DIntenseTaggedPoint> ReadIntenseTaggedPoints(int maxPointCount = 0)
        {
            return this.ReadIntenseTaggedPoints(null, maxPointCount);
        }

        /// <summary>
        /// Yields a lazily evaluated sequence of all points found in this point file. The point type in this case is intensity Cartesian 3D
        /// </summary>
        /// <param name="maxPointCount">Limit on the maximum point count to read. 
        /// 0 = read all points. If non-zero, points will be distributed evenly across the 
        /// area covered by the point cloud. </param>
        /// <returns>Lazy sequence of SICK scanner points which may or may not be read at the point of calling this method</returns>
        public override IReadOnlyList<ISICKScannerPoint3D> ReadSickScannerPoints(int maxPointCount = 0)
        {
            return this.ReadSickScannerPoints(null, maxPointCount);
        }

        /// <summary>
        /// Reads the entire file in one pass and returns a fully built list, despite the "lazy"
        /// wording in the public summaries. OpenForReading must have been called first.
        /// </summary>
        private List<T> GetAllPoints<T>(Func<T> coordinateBuilder,
             int maxPointCount = 0, Action<double> progressCallback = null)
        {
            //Utilisation of reference functions and different methods to get the right point at runtime to simplify this function
            List<T> thr_points = new List<T>();
            m_eof = false;
            // Re-opening on the same stream reads the header again; the stream is rewound here and
            // left open by laszip so later passes can reuse it.
            m_FileStream.Seek(0, SeekOrigin.Begin);
            m_LasReader.laszip_open_reader(m_FileStream, ref m_IsCompressed, true);
            // Stores the header so the scale and offset properties used by the point builders
            // reflect this file.
            m_TheHeader = m_LasReader.header;
            ulong num_points;
            // Any version above 1.3 uses the 64-bit extended count; older files only fill the
            // legacy 32-bit field.
            if (m_TheHeader.version_major > 1 || m_TheHeader.version_minor > 3)
            {
                num_points = m_LasReader.header.extended_number_of_point_records;
            }
            else
            {
                num_points = m_LasReader.header.number_of_point_records;
            }

            // With a limit set, every skipFactor-th point is kept; for example 1000 points with a
            // limit of 100 gives a factor of 10 if CalculateSkipFactor divides them that way.
            ulong skipFactor = this.CalculateSkipFactor(num_points, (ulong)maxPointCount);

            //Read the first point skipping points if too many are in the file
            for (ulong i = 0; i < num_points; i += skipFactor)
            {
                this.m_LasReader.laszip_read_point();
                thr_points.Add(coordinateBuilder());
                //Skip point that are not going to be checked
                for (uint j = 0; j < skipFactor - 1; j++)
                {
                    this.m_LasReader.laszip_read_point();
                }
                this.ReportProgress(progressCallback, num_points, i + 1);
            }

            // Resets progress before returning so the next read starts reporting from zero.
            this.ClearProgress();

            m_LasReader.laszip_close_reader();
            // EOF only becomes true after a full pass; there is no partial or incremental reading.
            m_eof = true;
            return thr_points;
        }

        /// <summary>
        /// Releases resources held by the reader
        /// </summary>
        /// <param name="dispose_managed"></param>
        protected override void Dispose(bool dispose_managed)
        {
            //This function is currently blank for LAS files anything that needs cleanup is done immediately
        }
        #endregion PointFile support

        /// <summary>
        /// Reads the first point from the las file
        /// </summary>
        /// <returns></returns>
        [ApplicationDevelopment("Point retrival", "pointCheckIndex was 5. read_point incremented 5 points but the read method above incremented no further, using the values for the 5 point for every point in the point cloud")]
        public override bool CanReadFile()
        {
            //Check that it is possible to retrieve a collection from the las file
            try
            {
                // Any exception during the trial read counts as unreadable, including header,
                // stream and format errors.
                return ReadFirstPoint() != null;
            }
            catch
            {
                return false;
            }
        }

        public override I3DCoordinate ReadFirstPoint()
        {
            // A limit of 1 reads only the first point, but it still opens and closes the laszip
            // reader, so OpenForReading must have been called first.
            return Read(1).FirstOrDefault();
        }

        #region Las Write Methods

        private void PrepareLASHeader<T>(laszip_dll lasWriter, I3DPointSet<T> points) where T : I3DCoordinate
        {
            // Each of these sequences is enumerated twice, once for Min and once for Max, so the
            // set is walked six times here.
            IEnumerable<double> xValues = points.Select(p => p.X);
            IEnumerable<double> yValues = points.Select(p => p.Y);
            IEnumerable<double> zValues = points.Select(p => p.Z);

            double minX = xValues.Min();
            double maxX = xValues.Max();
            double minY = yValues.Min();
            double maxY = yValues.Max();
            double minZ = zValues.Min();
            double maxZ = zValues.Max();

            laszip_header header = lasWriter.header;
            DateTime now = DateTime.Now;

            header.version_major = 1;
            header.version_minor = 4;
            // 375 bytes is the LAS 1.4 header size; point data starts directly after it, because
            // no VLR space is counted in this offset.
            header.header_size = 375;
            header.offset_to_point_data = header.header_size;
            header.file_creation_day = (ushort)now.DayOfYear;
            header.file_creation_year = (ushort)now.Year;

            header.x_scale_factor = s_ScaleFactor;
            header.y_scale_factor = s_ScaleFactor;
            header.z_scale_factor = s_ScaleFactor;

            //You can also define origin easier by setting the minx , miny and minz instead of x/y/z offsets
            Vector3d translation = points.GetTranslationToOrigin() * -1;
            // The offsets are truncated to whole units, so stored values stay relative to an
            // integer origin; the fractional part is left to the scaled integers.
            header.x_offset = (int)translation.X;
            header.y_offset = (int)translation.Y;
            header.z_offset = (int)translation.Z;

            // Both counts are written as uint, so a set with more than uint.MaxValue points would
            // wrap.
            header.number_of_point_records = (uint)points.Count();
            header.extended_number_of_point_records = (uint)points.Count();

            header.min_x = minX;
            header.max_x = maxX;
            header.min_y = minY;
            header.max_y = maxY;
            header.min_z = minZ;
            header.max_z = maxZ;

            // Replaces any VLRs carried over, so only the extra-bytes records added next appear in
            // the file.
            header.vlrs = new List<laszip_vlr>();
            lasWriter.header = header;
        }

        private void AddExtraBytesVlrs(laszip_dll lasWriter)
        {
            foreach (LasExtraBytesAttribute attribute in m_ExtraBytesAttributes)
            {
                AddExtraBytesVlr(lasWriter, attribute);
            }
        }

        private void AddExtraBytesVlr(laszip_dll lasWriter, LasExtraBytesAttribute extraBytes)
        {
            //From what we can reason about this link to the official LAS format (http://asprs.org/wp-content/uploads/2019/03/LAS_1_4_r14.pdf)
            //The user id is set to:
            //LASF_Spec (required), respected by anything that reads LAS files , like CloudCompare and usually others.
            //record_id = 4: this tells the reader that the following VLR (variables length records) are extra bytes.
            //record_length_after_header tells the reader the length of the data that follows the VLR header.
            //data - a serialised copy of lasextrabytes object. This is the format for describing how the data is to be interpreted or dealt with
            laszip_vlr vlr = new laszip_vlr();
            // Copies the 9 ASCII bytes of "LASF_Spec" into the user id; the remaining bytes of
            // that field are left as they are.
            System.Array.Copy("LASF_Spec".GetBytes(), vlr.user_id, 9);
            // Record id 4 marks an extra-bytes descriptor; 192 is the size of one descriptor, so
            // Serialize must return exactly 192 bytes.
            vlr.record_id = 4;
            vlr.record_length_after_header = 192;
            vlr.data = extraBytes.Serialize();

            if (lasWriter.laszip_add_vlr(vlr) != 0)
            {
                throw new Exception("LAS extra bytes VLR invalid: " + lasWriter.laszip_get_error());
            }
            //The data that is in the extra bytes vlr must also be in a section for each point i.e. the region behind the main points array
            lasWriter.header.point_data_record_length += extraBytes.DataByteSize;
        }
        #endregion
    }
}
