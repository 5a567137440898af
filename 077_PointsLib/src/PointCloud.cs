/*
 * Immutable cloud of PointCloudRecord values held in an ImmutableArray, built from a sequence or
 * read from a laser file. Clone deep-copies every record. CreateFromFile opens a reader, collects
 * groups until end of file, then closes the reader before building the cloud.
 */
using PointsLib.FileTypes;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UtilitiesLib;

namespace PointsLib
{
    public class PointCloud : BasePointSet3D<PointCloudRecord>
    {
        private ImmutableArray<PointCloudRecord> _list_of_records;

        protected override IEnumerable<PointCloudRecord> PointRecords => _list_of_records;

        public override int Count
        {
            get { return _list_of_records.Length; }
        }

        public IEnumerable<PointCloudRecord> Records { get { return _list_of_records; } }

        protected PointCloud()
        {
            // Starts with an empty array rather than a default ImmutableArray, so Count and
            // enumeration work for subclasses that use this constructor.
            _list_of_records = ImmutableArray.Create<PointCloudRecord>();
        }

        public PointCloud(IEnumerable<PointCloudRecord> list_of_records)
        {
            _list_of_records = ImmutableArray.ToImmutableArray<PointCloudRecord>(ArgumentHelper.IsNotNull(list_of_records, nameof(list_of_records)));
        }

        /// <summary>
        /// Each record is deep-copied, so setting colour or other fields on the clone leaves this
        /// cloud unchanged.
        /// </summary>
        public PointCloud Clone() => new PointCloud(_list_of_records.Select(pcr => pcr.DeepClone()));

        public static PointCloud CreateFromFile(string path)
        {
            if (path == null)
                throw new System.ArgumentNullException(nameof(path));

            // Groups are combined with Union, which drops records that compare equal, so the cloud
            // can hold fewer records than were read.
            IEnumerable<PointCloudRecord> enumerable = Enumerable.Empty<PointCloudRecord>();

            LaserFile reader = LaserFile.GetLaserFile(path);
            reader.OpenForReading();

            while (!reader.EOF()) enumerable = enumerable.Union(reader.ReadNextGroup());

            reader.Close();

            return new PointCloud(enumerable);
        }
    }
}
