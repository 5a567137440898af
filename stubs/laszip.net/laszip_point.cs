// Stand-in for laszip.net's laszip_point: one LAS point record (formats 0-10) as the reader fills
// it and the writer takes it. X/Y/Z are the scaled integers of the file.
namespace laszip.net
{
	public class laszip_point
	{
		public int X;
		public int Y;
		public int Z;
		public ushort intensity;
		public byte return_number;
		public byte number_of_returns;
		public byte scan_direction_flag;
		public byte edge_of_flight_line;
		public byte classification;
		public byte synthetic_flag;
		public byte keypoint_flag;
		public byte withheld_flag;
		public sbyte scan_angle_rank;
		public byte user_data;
		public ushort point_source_ID;

		// Point formats 6-10
		public short extended_scan_angle;
		public byte extended_scanner_channel;
		public byte extended_classification_flags;
		public byte extended_return_number;
		public byte extended_number_of_returns;

		public double gps_time;
		public ushort[] rgb = new ushort[4];
		public byte[] wave_packet = new byte[29];

		public ushort num_extra_bytes;
		public byte[] extra_bytes;
	}
}
