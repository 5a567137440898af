// Stand-in for laszip.net's laszip_dll: opens, reads and writes uncompressed LAS files (LAS 1.0-1.4,
// point formats 0-10, with extra bytes and variable length records). LAZ compression is not
// available here: a compressing writer (a .laz output) writes its points uncompressed, which the
// reader reads back; opening a compressed LAZ file fails and laszip_get_error gives the reason,
// as the real library reports its errors. Methods return 0 on success, 1 on failure.
using System;
using System.IO;
using System.Text;

namespace laszip.net
{
	/// <summary>
	/// One instance holds at most one open reader or writer over one stream; opening either while
	/// one is open fails until a close or laszip_clean releases it. The public header and point are
	/// shared with the caller. Opening a reader replaces header with the one parsed from the file,
	/// and each laszip_read_point overwrites the same point object. A writer takes header as the
	/// caller set it before laszip_open_writer, including any VLRs added through laszip_add_vlr,
	/// which is refused once the writer is open. WriteHeader recomputes header_size,
	/// offset_to_point_data and the VLR count from the version and VLR data, so values the caller
	/// set there are overwritten. Each laszip_write_point writes the current point and tallies its
	/// return number and world-coordinate bounds for the header that is rewritten at close.
	/// </summary>
	public class laszip_dll
	{
		public laszip_header header = new laszip_header();
		public laszip_point point = new laszip_point();

		private string m_Error = string.Empty;
		private Stream m_Stream;
		private bool m_LeaveStreamOpen;
		private BinaryReader m_Reader;
		private BinaryWriter m_Writer;
		private ulong m_PointCount;
		private ulong m_PointIndex;
		private int m_ExtraBytes;
		private ulong[] m_CountByReturn = new ulong[15];
		private double m_MinX, m_MinY, m_MinZ, m_MaxX, m_MaxY, m_MaxZ;

		public string laszip_get_error()
		{
			return m_Error;
		}

		/// <summary>
		/// Closes whatever is open and starts again from an empty header and point.
		/// </summary>
		public int laszip_clean()
		{
			CloseStream();
			header = new laszip_header();
			point = new laszip_point();
			m_Error = string.Empty;
			m_PointCount = 0;
			m_PointIndex = 0;
			return 0;
		}

		#region Reading

		public int laszip_open_reader(string file_name, ref bool is_compressed)
		{
			if (string.IsNullOrEmpty(file_name))
				return Fail("file_name pointer is zero");
			FileStream stream;
			try
			{
				stream = new FileStream(file_name, FileMode.Open, FileAccess.Read, FileShare.Read);
			}
			catch (Exception e)
			{
				return Fail($"cannot open file '{file_name}': {e.Message}");
			}
			return laszip_open_reader(stream, ref is_compressed, false);
		}

		public int laszip_open_reader(Stream streamin, ref bool is_compressed, bool leaveOpen)
		{
			if (streamin == null)
				return Fail("streamin pointer is zero");
			if (m_Reader != null || m_Writer != null)
				return Fail("reader or writer already open");

			m_Stream = streamin;
			m_LeaveStreamOpen = leaveOpen;
			try
			{
				m_Reader = new BinaryReader(streamin, Encoding.ASCII, true);
				var h = ReadHeader(m_Reader, out string error);
				if (h == null)
				{
					CloseStream();
					return Fail(error);
				}

				// Bit 7 (and 6) of the point format mark a LASzip compressed point block.
				is_compressed = (h.point_data_format & 0x80) != 0 || h.vlrs.Exists(IsLasZipVlr);
				if (is_compressed)
				{
					CloseStream();
					return Fail("LAZ (compressed) point data cannot be read: this laszip build reads uncompressed LAS only");
				}

				if (h.point_data_format > 10)
				{
					CloseStream();
					return Fail($"point type {h.point_data_format} unknown");
				}

				int baseLength = BasePointLength(h.point_data_format);
				if (h.point_data_record_length < baseLength)
				{
					CloseStream();
					return Fail($"point size {h.point_data_record_length} too small for point type {h.point_data_format}");
				}

				header = h;
				m_ExtraBytes = h.point_data_record_length - baseLength;
				m_PointCount = h.extended_number_of_point_records != 0 ? h.extended_number_of_point_records : h.number_of_point_records;
				header.extended_number_of_point_records = m_PointCount;
				m_PointIndex = 0;
				point = new laszip_point { num_extra_bytes = (ushort)m_ExtraBytes, extra_bytes = new byte[m_ExtraBytes] };
				streamin.Seek(h.offset_to_point_data, SeekOrigin.Begin);
				return 0;
			}
			catch (Exception e)
			{
				CloseStream();
				return Fail($"reading header: {e.Message}");
			}
		}

		public int laszip_read_point()
		{
			if (m_Reader == null)
				return Fail("reading points before reader was opened");
			if (m_PointIndex >= m_PointCount)
				return Fail($"no more points: all {m_PointCount} points have been read");
			try
			{
				ReadPoint(m_Reader, header.point_data_format, point, m_ExtraBytes);
				m_PointIndex++;
				return 0;
			}
			catch (EndOfStreamException)
			{
				return Fail($"reading point {m_PointIndex} of {m_PointCount}: the file ends early");
			}
		}

		public int laszip_close_reader()
		{
			if (m_Reader == null)
				return Fail("closing reader before it was opened");
			CloseStream();
			return 0;
		}

		#endregion

		#region Writing

		public int laszip_open_writer(string file_name, bool compress)
		{
			if (string.IsNullOrEmpty(file_name))
				return Fail("file_name pointer is zero");
			if (m_Reader != null || m_Writer != null)
				return Fail("reader or writer already open");
			// No LAZ compression here: with compress set (a .laz output) the points are written
			// uncompressed, as plain LAS under the .laz name, and laszip_open_reader reads them back.
			if (header.point_data_format > 10)
				return Fail($"point type {header.point_data_format} unknown");

			int baseLength = BasePointLength(header.point_data_format);
			if (header.point_data_record_length < baseLength)
				header.point_data_record_length = (ushort)baseLength;
			m_ExtraBytes = header.point_data_record_length - baseLength;

			try
			{
				m_Stream = new FileStream(file_name, FileMode.Create, FileAccess.Write);
				m_LeaveStreamOpen = false;
				m_Writer = new BinaryWriter(m_Stream, Encoding.ASCII, true);
			}
			catch (Exception e)
			{
				CloseStream();
				return Fail($"cannot open file '{file_name}': {e.Message}");
			}

			m_PointCount = 0;
			m_CountByReturn = new ulong[15];
			m_MinX = m_MinY = m_MinZ = double.MaxValue;
			m_MaxX = m_MaxY = m_MaxZ = double.MinValue;
			WriteHeader(m_Writer, header);
			return 0;
		}

		/// <summary>
		/// Sets the point's scaled integers from world coordinates with the header's scale and offset.
		/// </summary>
		public int laszip_set_coordinates(double[] coordinates)
		{
			if (coordinates == null || coordinates.Length < 3)
				return Fail("coordinates pointer is zero");
			point.X = (int)Math.Round((coordinates[0] - header.x_offset) / header.x_scale_factor);
			point.Y = (int)Math.Round((coordinates[1] - header.y_offset) / header.y_scale_factor);
			point.Z = (int)Math.Round((coordinates[2] - header.z_offset) / header.z_scale_factor);
			return 0;
		}

		public int laszip_add_vlr(laszip_vlr vlr)
		{
			if (vlr == null)
				return Fail("vlr pointer is zero");
			if (m_Writer != null)
				return Fail("cannot add vlr after writer was opened");
			int length = vlr.data?.Length ?? 0;
			if (vlr.record_length_after_header != length)
				return Fail($"vlr record_length_after_header {vlr.record_length_after_header} does not match its {length} data bytes");
			header.vlrs.Add(vlr);
			return 0;
		}

		public int laszip_write_point()
		{
			if (m_Writer == null)
				return Fail("writing points before writer was opened");
			WritePoint(m_Writer, header.point_data_format, point, m_ExtraBytes);

			int returnNumber = header.point_data_format >= 6 ? point.extended_return_number : point.return_number;
			if (returnNumber >= 1 && returnNumber <= 15)
				m_CountByReturn[returnNumber - 1]++;
			double x = point.X * header.x_scale_factor + header.x_offset;
			double y = point.Y * header.y_scale_factor + header.y_offset;
			double z = point.Z * header.z_scale_factor + header.z_offset;
			if (x < m_MinX) m_MinX = x;
			if (x > m_MaxX) m_MaxX = x;
			if (y < m_MinY) m_MinY = y;
			if (y > m_MaxY) m_MaxY = y;
			if (z < m_MinZ) m_MinZ = z;
			if (z > m_MaxZ) m_MaxZ = z;
			m_PointCount++;
			return 0;
		}

		/// <summary>
		/// Puts the number of points written, their count by return and their bounds into the
		/// header at the start of the file, then closes it.
		/// </summary>
		public int laszip_close_writer()
		{
			if (m_Writer == null)
				return Fail("closing writer before it was opened");
			try
			{
				header.extended_number_of_point_records = m_PointCount;
				bool legacyCountFits = header.point_data_format < 6 && m_PointCount <= uint.MaxValue;
				header.number_of_point_records = legacyCountFits || header.version_minor < 4 ? (uint)Math.Min(m_PointCount, uint.MaxValue) : 0;
				for (int i = 0; i < 15; i++)
				{
					header.extended_number_of_points_by_return[i] = m_CountByReturn[i];
					if (i < 5)
						header.number_of_points_by_return[i] = legacyCountFits || header.version_minor < 4 ? (uint)Math.Min(m_CountByReturn[i], uint.MaxValue) : 0;
				}
				if (m_PointCount > 0)
				{
					header.min_x = m_MinX; header.max_x = m_MaxX;
					header.min_y = m_MinY; header.max_y = m_MaxY;
					header.min_z = m_MinZ; header.max_z = m_MaxZ;
				}
				m_Writer.Flush();
				m_Stream.Seek(0, SeekOrigin.Begin);
				WriteHeader(m_Writer, header);
				m_Writer.Flush();
			}
			catch (Exception e)
			{
				CloseStream();
				return Fail($"closing writer: {e.Message}");
			}
			CloseStream();
			return 0;
		}

		#endregion

		#region LAS format

		private static int BasePointLength(byte format)
		{
			switch (format)
			{
				case 0: return 20;
				case 1: return 28;
				case 2: return 26;
				case 3: return 34;
				case 4: return 57;
				case 5: return 63;
				case 6: return 30;
				case 7: return 36;
				case 8: return 38;
				case 9: return 59;
				case 10: return 67;
				default: return 0;
			}
		}

		private static bool HasGpsTime(byte format) => format != 0 && format != 2;
		private static bool HasRgb(byte format) => format == 2 || format == 3 || format == 5 || format == 7 || format == 8 || format == 10;
		private static bool HasNir(byte format) => format == 8 || format == 10;
		private static bool HasWavePacket(byte format) => format == 4 || format == 5 || format == 9 || format == 10;

		private static bool IsLasZipVlr(laszip_vlr vlr)
		{
			return vlr.record_id == 22204 && Encoding.ASCII.GetString(vlr.user_id).TrimEnd('\0') == "laszip encoded";
		}

		private static laszip_header ReadHeader(BinaryReader reader, out string error)
		{
			error = string.Empty;
			if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "LASF")
			{
				error = "wrong file_signature. not a LAS/LAZ file.";
				return null;
			}
			var h = new laszip_header
			{
				file_source_ID = reader.ReadUInt16(),
				global_encoding = reader.ReadUInt16(),
				project_ID_GUID_data_1 = reader.ReadUInt32(),
				project_ID_GUID_data_2 = reader.ReadUInt16(),
				project_ID_GUID_data_3 = reader.ReadUInt16(),
				project_ID_GUID_data_4 = reader.ReadBytes(8),
				version_major = reader.ReadByte(),
				version_minor = reader.ReadByte(),
				system_identifier = reader.ReadBytes(32),
				generating_software = reader.ReadBytes(32),
				file_creation_day = reader.ReadUInt16(),
				file_creation_year = reader.ReadUInt16(),
				header_size = reader.ReadUInt16(),
				offset_to_point_data = reader.ReadUInt32(),
				number_of_variable_length_records = reader.ReadUInt32(),
				point_data_format = reader.ReadByte(),
				point_data_record_length = reader.ReadUInt16(),
				number_of_point_records = reader.ReadUInt32(),
			};
			if (h.version_major != 1 || h.version_minor > 4)
			{
				error = $"unknown LAS version {h.version_major}.{h.version_minor}";
				return null;
			}
			for (int i = 0; i < 5; i++)
				h.number_of_points_by_return[i] = reader.ReadUInt32();
			h.x_scale_factor = reader.ReadDouble();
			h.y_scale_factor = reader.ReadDouble();
			h.z_scale_factor = reader.ReadDouble();
			h.x_offset = reader.ReadDouble();
			h.y_offset = reader.ReadDouble();
			h.z_offset = reader.ReadDouble();
			h.max_x = reader.ReadDouble();
			h.min_x = reader.ReadDouble();
			h.max_y = reader.ReadDouble();
			h.min_y = reader.ReadDouble();
			h.max_z = reader.ReadDouble();
			h.min_z = reader.ReadDouble();
			int read = 227;
			if (h.version_minor >= 3 && h.header_size >= 235)
			{
				h.start_of_waveform_data_packet_record = reader.ReadUInt64();
				read = 235;
			}
			if (h.version_minor >= 4 && h.header_size >= 375)
			{
				h.start_of_first_extended_variable_length_record = reader.ReadUInt64();
				h.number_of_extended_variable_length_records = reader.ReadUInt32();
				h.extended_number_of_point_records = reader.ReadUInt64();
				for (int i = 0; i < 15; i++)
					h.extended_number_of_points_by_return[i] = reader.ReadUInt64();
				read = 375;
			}
			if (h.header_size < read)
			{
				error = $"header_size {h.header_size} too small for LAS {h.version_major}.{h.version_minor}";
				return null;
			}
			reader.BaseStream.Seek(h.header_size - read, SeekOrigin.Current);

			for (uint i = 0; i < h.number_of_variable_length_records; i++)
			{
				var vlr = new laszip_vlr
				{
					reserved = reader.ReadUInt16(),
					user_id = reader.ReadBytes(16),
					record_id = reader.ReadUInt16(),
					record_length_after_header = reader.ReadUInt16(),
					description = reader.ReadBytes(32),
				};
				vlr.data = reader.ReadBytes(vlr.record_length_after_header);
				h.vlrs.Add(vlr);
			}
			return h;
		}

		private static void WriteHeader(BinaryWriter writer, laszip_header h)
		{
			h.header_size = (ushort)(h.version_minor >= 4 ? 375 : h.version_minor == 3 ? 235 : 227);
			uint vlrBytes = 0;
			foreach (var vlr in h.vlrs)
				vlrBytes += 54u + (uint)(vlr.data?.Length ?? 0);
			h.offset_to_point_data = h.header_size + vlrBytes;
			h.number_of_variable_length_records = (uint)h.vlrs.Count;

			writer.Write(Encoding.ASCII.GetBytes("LASF"));
			writer.Write(h.file_source_ID);
			writer.Write(h.global_encoding);
			writer.Write(h.project_ID_GUID_data_1);
			writer.Write(h.project_ID_GUID_data_2);
			writer.Write(h.project_ID_GUID_data_3);
			writer.Write(Fixed(h.project_ID_GUID_data_4, 8));
			writer.Write(h.version_major);
			writer.Write(h.version_minor);
			writer.Write(Fixed(h.system_identifier, 32));
			writer.Write(Fixed(h.generating_software, 32));
			writer.Write(h.file_creation_day);
			writer.Write(h.file_creation_year);
			writer.Write(h.header_size);
			writer.Write(h.offset_to_point_data);
			writer.Write(h.number_of_variable_length_records);
			writer.Write(h.point_data_format);
			writer.Write(h.point_data_record_length);
			writer.Write(h.number_of_point_records);
			for (int i = 0; i < 5; i++)
				writer.Write(h.number_of_points_by_return[i]);
			writer.Write(h.x_scale_factor);
			writer.Write(h.y_scale_factor);
			writer.Write(h.z_scale_factor);
			writer.Write(h.x_offset);
			writer.Write(h.y_offset);
			writer.Write(h.z_offset);
			writer.Write(h.max_x);
			writer.Write(h.min_x);
			writer.Write(h.max_y);
			writer.Write(h.min_y);
			writer.Write(h.max_z);
			writer.Write(h.min_z);
			if (h.version_minor >= 3)
				writer.Write(h.start_of_waveform_data_packet_record);
			if (h.version_minor >= 4)
			{
				writer.Write(h.start_of_first_extended_variable_length_record);
				writer.Write(h.number_of_extended_variable_length_records);
				writer.Write(h.extended_number_of_point_records);
				for (int i = 0; i < 15; i++)
					writer.Write(h.extended_number_of_points_by_return[i]);
			}
			foreach (var vlr in h.vlrs)
			{
				writer.Write(vlr.reserved);
				writer.Write(Fixed(vlr.user_id, 16));
				writer.Write(vlr.record_id);
				writer.Write((ushort)(vlr.data?.Length ?? 0));
				writer.Write(Fixed(vlr.description, 32));
				if (vlr.data != null)
					writer.Write(vlr.data);
			}
		}

		private static void ReadPoint(BinaryReader reader, byte format, laszip_point p, int extraBytes)
		{
			p.X = reader.ReadInt32();
			p.Y = reader.ReadInt32();
			p.Z = reader.ReadInt32();
			p.intensity = reader.ReadUInt16();
			if (format < 6)
			{
				byte returns = reader.ReadByte();
				p.return_number = (byte)(returns & 7);
				p.number_of_returns = (byte)((returns >> 3) & 7);
				p.scan_direction_flag = (byte)((returns >> 6) & 1);
				p.edge_of_flight_line = (byte)(returns >> 7);
				byte classification = reader.ReadByte();
				p.classification = (byte)(classification & 31);
				p.synthetic_flag = (byte)((classification >> 5) & 1);
				p.keypoint_flag = (byte)((classification >> 6) & 1);
				p.withheld_flag = (byte)(classification >> 7);
				p.scan_angle_rank = reader.ReadSByte();
				p.user_data = reader.ReadByte();
				p.point_source_ID = reader.ReadUInt16();
			}
			else
			{
				byte returns = reader.ReadByte();
				p.extended_return_number = (byte)(returns & 15);
				p.extended_number_of_returns = (byte)(returns >> 4);
				p.return_number = (byte)Math.Min((int)p.extended_return_number, 7);
				p.number_of_returns = (byte)Math.Min((int)p.extended_number_of_returns, 7);
				byte flags = reader.ReadByte();
				p.extended_classification_flags = (byte)(flags & 15);
				p.synthetic_flag = (byte)(flags & 1);
				p.keypoint_flag = (byte)((flags >> 1) & 1);
				p.withheld_flag = (byte)((flags >> 2) & 1);
				p.extended_scanner_channel = (byte)((flags >> 4) & 3);
				p.scan_direction_flag = (byte)((flags >> 6) & 1);
				p.edge_of_flight_line = (byte)(flags >> 7);
				p.classification = reader.ReadByte();
				p.user_data = reader.ReadByte();
				p.extended_scan_angle = reader.ReadInt16();
				p.scan_angle_rank = (sbyte)Math.Clamp(Math.Round(p.extended_scan_angle * 0.006), -90, 90);
				p.point_source_ID = reader.ReadUInt16();
			}
			if (HasGpsTime(format))
				p.gps_time = reader.ReadDouble();
			if (HasRgb(format))
			{
				p.rgb[0] = reader.ReadUInt16();
				p.rgb[1] = reader.ReadUInt16();
				p.rgb[2] = reader.ReadUInt16();
				if (HasNir(format))
					p.rgb[3] = reader.ReadUInt16();
			}
			if (HasWavePacket(format))
				p.wave_packet = reader.ReadBytes(29);
			if (extraBytes > 0)
			{
				p.num_extra_bytes = (ushort)extraBytes;
				p.extra_bytes = reader.ReadBytes(extraBytes);
				if (p.extra_bytes.Length < extraBytes)
					throw new EndOfStreamException();
			}
		}

		private static void WritePoint(BinaryWriter writer, byte format, laszip_point p, int extraBytes)
		{
			writer.Write(p.X);
			writer.Write(p.Y);
			writer.Write(p.Z);
			writer.Write(p.intensity);
			if (format < 6)
			{
				writer.Write((byte)((p.return_number & 7) | ((p.number_of_returns & 7) << 3) | ((p.scan_direction_flag & 1) << 6) | ((p.edge_of_flight_line & 1) << 7)));
				writer.Write((byte)((p.classification & 31) | ((p.synthetic_flag & 1) << 5) | ((p.keypoint_flag & 1) << 6) | ((p.withheld_flag & 1) << 7)));
				writer.Write(p.scan_angle_rank);
				writer.Write(p.user_data);
				writer.Write(p.point_source_ID);
			}
			else
			{
				byte returnNumber = p.extended_return_number != 0 ? p.extended_return_number : p.return_number;
				byte numberOfReturns = p.extended_number_of_returns != 0 ? p.extended_number_of_returns : p.number_of_returns;
				writer.Write((byte)((returnNumber & 15) | ((numberOfReturns & 15) << 4)));
				byte classFlags = (byte)(p.extended_classification_flags | (p.synthetic_flag & 1) | ((p.keypoint_flag & 1) << 1) | ((p.withheld_flag & 1) << 2));
				writer.Write((byte)((classFlags & 15) | ((p.extended_scanner_channel & 3) << 4) | ((p.scan_direction_flag & 1) << 6) | ((p.edge_of_flight_line & 1) << 7)));
				writer.Write(p.classification);
				writer.Write(p.user_data);
				writer.Write(p.extended_scan_angle != 0 ? p.extended_scan_angle : (short)Math.Round(p.scan_angle_rank / 0.006));
				writer.Write(p.point_source_ID);
			}
			if (HasGpsTime(format))
				writer.Write(p.gps_time);
			if (HasRgb(format))
			{
				writer.Write(p.rgb[0]);
				writer.Write(p.rgb[1]);
				writer.Write(p.rgb[2]);
				if (HasNir(format))
					writer.Write(p.rgb[3]);
			}
			if (HasWavePacket(format))
				writer.Write(Fixed(p.wave_packet, 29));
			if (extraBytes > 0)
				writer.Write(Fixed(p.extra_bytes, extraBytes));
		}

		private static byte[] Fixed(byte[] bytes, int length)
		{
			var result = new byte[length];
			if (bytes != null)
				Array.Copy(bytes, result, Math.Min(bytes.Length, length));
			return result;
		}

		#endregion

		private int Fail(string error)
		{
			m_Error = error;
			return 1;
		}

		private void CloseStream()
		{
			m_Reader?.Dispose();
			m_Writer?.Dispose();
			if (m_Stream != null && !m_LeaveStreamOpen)
				m_Stream.Dispose();
			m_Reader = null;
			m_Writer = null;
			m_Stream = null;
		}
	}
}
