using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MathsLib;

namespace PointsLib.FileTypes.S4B
{
    /// <summary>
    /// Reader for .s4b files. These hold a one-byte record count followed by records of three
    /// doubles each.
    /// </summary>
    [LaserFileType(".s4b", typeof(LocalisationLib.FileTypes), "S4B_FILE")]
    public class S4BLaserFile : LaserFile
    {
        private FileStream _file_stream;
        private BinaryReader _binary_reader;
        private StreamReader _stream_reader;
        private int _record_count;
        private int _records_read;
        private bool _eof;

        /// <summary>
        /// Creates a new file, to read a .s4b file
        /// </summary>
        /// <param name="path">full file path, including file type</param>
        public S4BLaserFile(string path) : base(path)
        {
        }

        ~S4BLaserFile()
        {
            Dispose(false);
        }

        /// <summary>
        /// Returns true if the previous ReadNextGroup has reached the end of the file
        /// </summary>
        public override bool EOF()
        {
            return _eof;
        }

        /// <summary>
        /// Closes the file stream
        /// </summary>
        public override void Close()
        {
            _file_stream.Close();
        }

        /// <summary>
        /// Opens a file stream ready for reading
        /// </summary>
        public override void OpenForReading()
        {
            if (!File.Exists(FilePath))
            { throw new FileNotFoundException("File not Found"); }

            _eof = false;

            // FileShare.Read lets other processes read the file while it is open.
            _file_stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            _stream_reader = new StreamReader(_file_stream);
            _binary_reader = new BinaryReader(_file_stream);
            _records_read = 0;

            readHeader();
        }

        /// <summary>
        /// Reads the next chunk of file data
        /// </summary>
        public override IReadOnlyList<PointCloudRecord> ReadNextGroup()
        {
            // Each call returns exactly one record, so a file is read with one call per point.
            var points = Enumerable.Range(0, 1).Select(rc => readRecord()).ToList();

            _records_read++;
            // EOF is only set on an exact match with the header count. A header count of 0 never
            // matches, so reading runs past the end of the file.
            if (_records_read == _record_count)
                _eof = true;

            return points;
        }

        protected override void Dispose(bool dispose_managed)
        {
            if (dispose_managed)
            {
                // The binary reader, stream reader and file stream are only created by
                // OpenForReading.
                _binary_reader.Dispose();
                _stream_reader.Dispose();
                _file_stream.Dispose();
            }
        }

        /// <summary>
        /// Reads 24 bytes, and creates a new PointCloudRecord
        /// </summary>
        private PointCloudRecord readRecord()
        {
            var x = _binary_reader.ReadDouble();
            var y = _binary_reader.ReadDouble();
            var z = _binary_reader.ReadDouble();

            var record = new PointCloudRecord(x,y,z)
            {
                Green = 0,
                Blue = 0,
                Red = 0
            };
            Console.WriteLine(record.ToString());
            return record;
        }

        /// <summary>
        /// Reads the file header, which for .s4b files = 1 byte
        /// </summary>
        private void readHeader()
        {
            _file_stream.Seek(0, SeekOrigin.Begin);

            // One byte caps the record count at 255.
            _record_count = _binary_reader.ReadByte();
        }
    }
}
