// Stand-in for laszip.net's laszip_header: the public LAS header block (LAS 1.0-1.4) with the
// fields its callers read and set, and the variable length records that go with it.
using System.Collections.Generic;

namespace laszip.net
{
	/// <summary>
	/// Holds one LAS header as plain public fields, defaulting to version 1.2 and a 0.01 scale on
	/// each axis; Clone gives fresh copies of every array and a new vlrs list that still holds the
	/// same laszip_vlr objects.
	/// </summary>
	public class laszip_header
	{
		public ushort file_source_ID;
		public ushort global_encoding;
		public uint project_ID_GUID_data_1;
		public ushort project_ID_GUID_data_2;
		public ushort project_ID_GUID_data_3;
		public byte[] project_ID_GUID_data_4 = new byte[8];
		public byte version_major = 1;
		public byte version_minor = 2;
		public byte[] system_identifier = new byte[32];
		public byte[] generating_software = new byte[32];
		public ushort file_creation_day;
		public ushort file_creation_year;
		public ushort header_size;
		public uint offset_to_point_data;
		public uint number_of_variable_length_records;
		public byte point_data_format;
		public ushort point_data_record_length;
		public uint number_of_point_records;
		public uint[] number_of_points_by_return = new uint[5];
		public double x_scale_factor = 0.01;
		public double y_scale_factor = 0.01;
		public double z_scale_factor = 0.01;
		public double x_offset;
		public double y_offset;
		public double z_offset;
		public double max_x;
		public double min_x;
		public double max_y;
		public double min_y;
		public double max_z;
		public double min_z;

		// LAS 1.3 and 1.4
		public ulong start_of_waveform_data_packet_record;
		public ulong start_of_first_extended_variable_length_record;
		public uint number_of_extended_variable_length_records;
		public ulong extended_number_of_point_records;
		public ulong[] extended_number_of_points_by_return = new ulong[15];

		public List<laszip_vlr> vlrs = new List<laszip_vlr>();

		/// <summary>
		/// Field by field copy, so a header read from one file can be changed for another.
		/// </summary>
		public laszip_header Clone()
		{
			var copy = (laszip_header)MemberwiseClone();
			copy.project_ID_GUID_data_4 = (byte[])project_ID_GUID_data_4.Clone();
			copy.system_identifier = (byte[])system_identifier.Clone();
			copy.generating_software = (byte[])generating_software.Clone();
			copy.number_of_points_by_return = (uint[])number_of_points_by_return.Clone();
			copy.extended_number_of_points_by_return = (ulong[])extended_number_of_points_by_return.Clone();
			copy.vlrs = new List<laszip_vlr>(vlrs);
			return copy;
		}
	}

	public class laszip_vlr
	{
		public ushort reserved;
		public byte[] user_id = new byte[16];
		public ushort record_id;
		public ushort record_length_after_header;
		public byte[] description = new byte[32];
		public byte[] data;
	}
}
