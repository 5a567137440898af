/*
 * Reads a .3dd laser scan as one group of Cartesian records. ReadNextGroup parses the header on
 * first use, then for each of the header's LinePerImage lines checks a sync word, reads MeasCount
 * measurement records through _3DDDataLine and reads a trailer when the header declares one. After
 * one call the whole image has been consumed and EOF reports true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace PointsLib.FileTypes._3DD
{
    [LaserFileType(".3dd", typeof(LocalisationLib.FileTypes), "THREEDD_FILE")]
    public class _3DDLaserFile : LaserFile
    {
        // Fields
        FileStream _file_stream;
        BinaryReader _binary_reader;
        /// <summary>
        /// Set false on open and true only when ReadNextGroup finishes; it does not follow the
        /// stream position.
        /// </summary>
        bool _eof;
        _3DDHeader _header;
        /// <summary>
        /// Holds the most recent trailer parsed by readTrailer.
        /// </summary>
        _3DDTrailer _current_trailer;

        // Properties
        internal _3DDHeader Header
        { get { return _header; } }

        // Constructors
        public _3DDLaserFile(string path) : base(path)
        {
        }
         
        // Destructor
        ~_3DDLaserFile()
        {
            Dispose(false);
        }

        public override bool EOF()
        {
            return _eof;
        }

        public override void Close()
        {
            _file_stream.Close();
        }

        public override void OpenForReading()
        {
            if (File.Exists(FilePath))
            {
                _eof = false;
                _file_stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                _binary_reader = new BinaryReader(_file_stream);
            }
            else
            {
                throw new FileNotFoundException("File not Found");
            }
        }

        public override IReadOnlyList<PointCloudRecord> ReadNextGroup()
        {
            List<PointCloudRecord> records = new List<PointCloudRecord>();

            if (_header == null)
            {
                // The header is parsed once; a later call continues from wherever the stream
                // stands after the last trailer.
                readHeader();
            }

            int point_count = 0;
            _3DDDataLine line;
            foreach (int line_number in Enumerable.Range(0, (int)_header.Parameters.LinePerImage))
            {
                checkSyncSquence();

                foreach (int meas in Enumerable.Range(0, (int)_header.Main.MeasCount))
                {
                    line = _3DDDataLine.ReadDataLine(_binary_reader, _header);
                    // Status bit value 4 marks a measurement to drop: status 6, binary 110, is
                    // dropped, status 3 is kept.
                    if ((line.Status & 4) == 0)
                    {
                        PointCloudRecord point = line.GetPointCloudRecord();
                        records.Add(point);
                        // Prints the 31st measurement of each line to the console when it is kept.
                        if (meas == 30)
                        {
                            Console.WriteLine(line.ToString());
                        }
                        point_count++;
                    }
                }
                readTrailer();
            }

            Console.WriteLine(_header.ToString());

            Console.WriteLine("Number of points read" + point_count.ToString());
            _eof = true;

            return records;
        }

        protected override void Dispose(bool dispose_managed)
        {
            if (dispose_managed)
            {
                // Explicit disposal expects OpenForReading to have created both fields.
                _binary_reader.Dispose();
                _file_stream.Dispose();
            }
        }
        
        // Privat Methods
        private void readHeader()
        {
            // Seeking to 0 reads the header from the start whatever was read before.
            _file_stream.Seek(0L, SeekOrigin.Begin);
            _header = new _3DDHeader(_binary_reader);
        }

        private void readTrailer()
        {
            // Both trailer IDs zero means lines carry no trailer, so nothing is read.
            if (_header.Main.TrailerIDMain != 0 || _header.Main.TrailerIDSub != 0)
            {
                _current_trailer = _3DDTrailer.ReadTrailer(_binary_reader, _header);
            }
        }

        private void checkSyncSquence()
        {
            // Each line starts with a UInt16 that must equal the preamble's DateSetLen; a mismatch
            // throws FileFormatException and stops reading on a misaligned stream.
            if (_binary_reader.ReadUInt16() != _header.Preamble.DateSetLen)
            {
                throw new FileFormatException();
            }
        }
    }
}
