/*
 * Reads a PLY file as an ordered trajectory. Header handling matches PLYLaserFile and reuses its
 * end-of-header byte scan, after which every vertex record becomes a TrajectoryPoint. While the
 * list is built, each point's Direction is set to its displacement to the next point, so record
 * order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using PointsLib;
using UtilitiesLib.Extensions;
using PointsLib.FileTypes;
using MathsLib;

namespace PointsLib.FileTypes.PLY
{
    class PLYTrajectoryFile : TrajectoryFile
    {
        string _path;
        FileStream _file_stream;
        BinaryReader _binary_reader;
        StreamReader _stream_reader;
        int _record_count;
        long _end_header_pos;
        bool _eof;

        /// <summary>
        /// Only a null path is rejected here; whether the file exists is checked when
        /// OpenForReading runs.
        /// </summary>
        protected internal PLYTrajectoryFile(string path)
        {
            if (path == null) throw new ArgumentNullException("path");
            _path = path;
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
            if (!File.Exists(_path))
                throw new FileNotFoundException("File not Found");
            _eof = false;
            _file_stream = new FileStream(_path, FileMode.Open, FileAccess.Read, FileShare.Read);
            _stream_reader = new StreamReader(_file_stream);
            _binary_reader = new BinaryReader(_file_stream);
            readHeader();
            // Refuses a header vertex count larger than the number of whole records that fit after
            // the header, before any record is read.
            long available_records = Math.Max(0L, _file_stream.Length - _end_header_pos) / Marshal.SizeOf(typeof(PlyPointRecord));
            if (_record_count > available_records)
                throw new InvalidDataException("Vertex count in PLY header exceeds the data in the file");
            _file_stream.Position = _end_header_pos;
        }

        public override IReadOnlyList<TrajectoryPoint> ReadNextGroup()
        {
            // Holds the previous point across lambda calls; ToList runs the records in sequence,
            // so for points A, B, C, A.Direction becomes A to B, B's becomes B to C, and C keeps
            // whatever Direction a new TrajectoryPoint starts with.
            TrajectoryPoint old_record = null;
            var res = Enumerable.Range(0, _record_count)
                .Select((rc) => readRecord())
                .Select((rc) =>
                {
                    var res2 = new TrajectoryPoint((double)rc.x, (double)rc.y, (double)rc.z);
                    if (old_record != null)
                    {
                        old_record.Direction = old_record.DisplacementToPoint(res2);
                    }
                    old_record = res2;
                    return res2;
                }
                            ).ToList();
            _eof = true;

            return res;
        }

        private void readHeader()
        {
            _file_stream.Seek(0, SeekOrigin.Begin);
            String line = "";
            while (!(line = _stream_reader.ReadLine()).StartsWith("end_header"))
            {
                if (line.StartsWith("element vertex"))
                {
                    var lineparts = line.Split(' ');
                    _record_count = Convert.ToInt32(lineparts[lineparts.Length - 1]);
                }
            }
            // The data offset comes from a byte scan because the StreamReader has already read
            // past the header into its buffer.
            _end_header_pos = PLYLaserFile.FindEndHeaderPos(_file_stream);
        }

        PlyPointRecord readRecord()
        {
            return StructMarshaller.ReadBinaryStruct<PlyPointRecord>(_binary_reader);
        }

    }
}
