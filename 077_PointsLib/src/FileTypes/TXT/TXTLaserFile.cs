using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace PointsLib.FileTypes.TXT
{
    /// <summary>
    /// Reads space-separated text where the first three fields are X, Y and Z.
    /// </summary>
    [LaserFileType(".txt", typeof(LocalisationLib.FileTypes), "LASER_TXT_FILE")]
    public sealed class TXTLaserFile : LaserFile
    {
        private bool _eof;

        public TXTLaserFile(string path) : base(path)
        {
            _eof = false;
        }

        ~TXTLaserFile()
        {
            Dispose(false);
        }

        public override void OpenForReading()
        {
            if (!File.Exists(FilePath)) { throw new FileNotFoundException("File not Found"); }

            _eof = false;
        }

        public override void Close()
        {
        }

        /// <summary>
        /// Reads the whole file in one group and then sets EOF. A non-blank line with fewer than three fields
        /// throws IndexOutOfRangeException, which is not wrapped. Numbers are parsed with the
        /// invariant culture, so the decimal separator is always '.'.
        /// </summary>
        public override IReadOnlyList<PointCloudRecord> ReadNextGroup()
        {
            List<PointCloudRecord> records;

            try { records = File.ReadLines(FilePath).Select(line => line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).Where(split_line => split_line.Length > 0).Select(split_line => new PointCloudRecord(Double.Parse(split_line[0], CultureInfo.InvariantCulture), Double.Parse(split_line[1], CultureInfo.InvariantCulture), Double.Parse(split_line[2], CultureInfo.InvariantCulture))).ToList(); }
            catch (FormatException ex) { throw new FileFormatException(PointsLib.Localisation.locals.FAILED_TO_READ_TEXTUAL_POINT_DATA, ex); }
            catch (OverflowException ex) { throw new FileFormatException(PointsLib.Localisation.locals.FAILED_TO_READ_TEXTUAL_POINT_DATA, ex); }

            _eof = true;
            return records;
        }

        protected override void Dispose(bool dispose_managed)
        {
        }
        public override bool EOF()
        {
            return _eof;
        }
    }
}
