/*
 * Reads a PLY point file as a single group of coloured points. OpenForReading parses the text
 * header for the vertex count and finds the byte offset where the header ends. It then checks that
 * the bytes left can hold that many fixed-size PlyPointRecord structs and moves the stream to the
 * first record. ReadNextGroup reads exactly that many records through the shared BinaryReader,
 * turns each into a PointCloudRecord with position and RGB, and marks the file finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using PointsLib;
using UtilitiesLib.Extensions;
using LocalisationLib;

namespace PointsLib.FileTypes.PLY
{
    [LaserFileType(".ply", typeof(LocalisationLib.FileTypes), "PLY_LASER_FILE")]
    public class PLYLaserFile : LaserFile
    {
        /// <summary>
        /// A single FileStream is shared by the text reader used for the header and the binary
        /// reader used for records; all three are created in OpenForReading.
        /// </summary>
        FileStream _file_stream;
        BinaryReader _binary_reader;
        StreamReader _stream_reader;
        int _record_count;
        long _end_header_pos;
        bool _eof;

        public PLYLaserFile(String path)
            :base(path)
        {
        }

        ~PLYLaserFile()
        {
            Dispose(false);
        }

        public override void Close()
        {
            _file_stream.Close();
        }

        public override bool EOF()
        {
            return _eof;
        }

        public override void OpenForReading()
        {
            if (!File.Exists(FilePath))
                throw new FileNotFoundException("File not Found");
            _eof = false;
            _file_stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            _stream_reader = new StreamReader(_file_stream);
            _binary_reader = new BinaryReader(_file_stream);
            readHeader();
            // Integer division drops trailing bytes that do not make a whole record, and Math.Max
            // keeps the count at zero rather than negative if the header offset lies past the file
            // length.
            long available_records = Math.Max(0L, _file_stream.Length - _end_header_pos) / Marshal.SizeOf(typeof(PlyPointRecord));
            if (_record_count > available_records)
                throw new InvalidDataException("Vertex count in PLY header exceeds the data in the file");
            // The StreamReader reads ahead in blocks, so after header parsing the stream position
            // is not at the first record; it is reset to the offset found by the byte scan.
            _file_stream.Position = _end_header_pos;
        }

        public override IReadOnlyList<PointCloudRecord> ReadNextGroup()
        {
            var recordsRead = 0;
            // ToList forces every record to be read now, in order, from the current stream
            // position; a header count of 0 gives an empty list.
            var res = Enumerable.Range(0, _record_count)
                .Select((rc) => readRecord())
                .Select((rc) =>
                {
                    var res2 = new PointCloudRecord((double)rc.x, (double)rc.y, (double)rc.z);
                    res2.Red = rc.r;
                    res2.Green = rc.g;
                    res2.Blue = rc.b;
                    recordsRead++;
                    if (Math.Abs(rc.x) > 1e6 || Math.Abs(rc.y) > 1e6 || Math.Abs(rc.z) > 1e6)
                        Console.WriteLine("what?");
                    return res2;
                }
                            ).ToList();
            _eof = true;

            return res;
        }

        /// <summary>
        /// Only the managed stream and readers are released here; the finalizer passes false, so
        /// that path releases nothing.
        /// </summary>
        protected override void Dispose(bool dispose_managed)
        {
            if (dispose_managed)
            {
                _file_stream?.Dispose();
                _stream_reader?.Dispose();
                _binary_reader?.Dispose();
            }
        }

        private void readHeader()
        {
            _file_stream.Seek(0, SeekOrigin.Begin);
            String line = "";
            // Reads lines until one begins with end_header; if several element vertex lines
            // appear, the trailing number of the last one wins, and with none the count stays 0.
            while (!(line = _stream_reader.ReadLine()).StartsWith("end_header"))
            {
                if (line.StartsWith("element vertex"))
                {
                    var lineparts = line.Split(' ');
                    _record_count = Convert.ToInt32(lineparts[lineparts.Length - 1]);
                }
            }
            _end_header_pos = FindEndHeaderPos(_file_stream);
        }

        /// <summary>
        /// The byte offset just past the end_header line, whatever newline the file uses.
        /// </summary>
        internal static long FindEndHeaderPos(Stream stream)
        {
            // Scans raw bytes from the start and splits only at '\n', so a '\r' before it stays in
            // the line without stopping the StartsWith match; CRLF and LF headers give the same
            // offset.
            stream.Seek(0, SeekOrigin.Begin);
            var header_line = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) != -1)
            {
                if (b != '\n')
                {
                    header_line.Add((byte)b);
                    continue;
                }
                if (System.Text.Encoding.ASCII.GetString(header_line.ToArray()).StartsWith("end_header"))
                    break;
                header_line.Clear();
            }
            // The position is just past the '\n' that ends the end_header line, e.g. if that '\n'
            // is byte 99 this returns 100; with no such line it is the stream length.
            return stream.Position;
        }

        PlyPointRecord readRecord()
        {
            return StructMarshaller.ReadBinaryStruct<PlyPointRecord>(_binary_reader);
        }
    }
}
