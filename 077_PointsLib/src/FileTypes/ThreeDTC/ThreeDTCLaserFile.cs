/*
 * Reads and writes a binary point-cloud format made of groups. Each group is an Int32 point count
 * followed by fixed-size records: three doubles for X, Y and Z, an Int64 time, three more doubles
 * and an Int32 echo, 60 bytes in all. OpenForReading creates the stream that Close, EOF and
 * ReadNextGroup use, so it must be called first. ReadNextGroup is then called until EOF reports
 * that the stream is used up. Save writes the whole point set as one group.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UtilitiesLib.Extensions;

namespace PointsLib.FileTypes.ThreeDTC
{
    [LaserFileTypeAttribute(extension: ".3dtc", localisationType: typeof(LocalisationLib.FileTypes), resourceIdentifier: nameof(LocalisationLib.FileTypes.THREEDTC_FILE))]
    public sealed class ThreeDTCLaserFile
        : LaserFile
    {
        private FileStream _file_stream;
        private BinaryReader _binary_reader;
        private StreamReader _stream_reader;

        public ThreeDTCLaserFile(string path) : base(path) { }
        
        public override void Close()
        {
            _file_stream.Close();
        }

        /// <summary>
        /// The readers are disposed before the file stream they wrap. Fields that were never opened
        /// are null, so they are skipped.
        /// </summary>
        protected override void Dispose(bool dispose_managed)
        {
            if (dispose_managed)
            {
                DisposeIfNotNull(_binary_reader);
                DisposeIfNotNull(_stream_reader);
                DisposeIfNotNull(_file_stream);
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
            // This is true once the position reaches the stream length, for example after the last
            // group in a file written by Save.
            return (_file_stream.Position >= _file_stream.Length);
        }

        public override void OpenForReading()
        {
            if (!File.Exists(FilePath))
            {
                throw new FileNotFoundException("File not Found");
            }

            _file_stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            _stream_reader = new StreamReader(_file_stream);
            _binary_reader = new BinaryReader(_file_stream);
        }

        public override IReadOnlyList<PointCloudRecord> ReadNextGroup()
        {
            // Reads the group's Int32 count, then that many records. ToList forces all reads here,
            // so the stream has moved past the group before the method returns.
            var pointCount = _binary_reader.ReadInt32();
            return Enumerable.Range(0, pointCount)
                        .Select(i =>
                            {
                                var x = _binary_reader.ReadDouble();
                                var y = _binary_reader.ReadDouble();
                                var z = _binary_reader.ReadDouble();
                                var date = DateTime.FromBinary(_binary_reader.ReadInt64());
                                var amp = _binary_reader.ReadDouble();
                                // The sixth value is the one Save writes from Reflectance. The
                                // seventh, which Save writes from Deviation, is read here only to
                                // step past it.
                                var swath = _binary_reader.ReadDouble();
                                _binary_reader.ReadDouble();
                                var echo = (LaserEcho)_binary_reader.ReadInt32();
                                return new PointCloudRecord(x, y, z, date, amp, swath, echo);
                            }
                        )
                        .ToList();
        }

        public void Save(I3DPointSet<ILaserPoint> pointset)
        {
            // FileMode.Create replaces any existing file at FilePath.
            var file = new FileStream(FilePath, FileMode.Create);
            var writer = new BinaryWriter(file);
            // The count comes first so that ReadNextGroup knows how many records follow. The
            // per-point writes below must keep the same field order the reader expects.
            writer.Write(pointset.Count());

            pointset.Iterate(pt =>
           {
               writer.Write(pt.X);
               writer.Write(pt.Y);
               writer.Write(pt.Z);
               writer.Write(pt.Time.ToBinary());
               writer.Write(pt.Amplitude);
               writer.Write(pt.Reflectance);
               writer.Write(pt.Deviation);
               writer.Write((Int32)pt.Echo);
           });

            // Closing the writer flushes its buffer and closes the file stream under it.
            writer.Close();
        }
    }
}
