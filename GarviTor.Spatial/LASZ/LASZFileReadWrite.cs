using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.Spatial.LASZFiles;
using laszip.net;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Spatial.LASZ
{
	/// <summary>
	/// Reads and writes LAS/LAZ point clouds through laszip. Every method reports failure by
	/// returning false with the reason in errorMessage (including laszip's own error text).
	/// Point indices are positions in the file, counted from 0.
	/// </summary>
	public static class LASZFileReadWrite
	{
		#region Header and validity

		/// <summary>
		/// The number of points a header gives (the 64-bit count of LAS 1.4 where set).
		/// </summary>
		public static long GetNumberOfPoints(laszip_header header)
		{
			return header.extended_number_of_point_records != 0 ? (long)header.extended_number_of_point_records : header.number_of_point_records;
		}

		public static bool GetNumberOfPoints(string filePath, ref ulong numberOfPoints, ref string errorMessage)
		{
			if (!OpenReader(filePath, out var reader, out var error))
			{
				errorMessage = error;
				return false;
			}
			numberOfPoints = (ulong)GetNumberOfPoints(reader.header);
			reader.laszip_close_reader();
			return true;
		}

		/// <summary>
		/// True when the file exists and laszip can open it and read its header.
		/// </summary>
		public static bool IsValidLasFile(string filePath, out string errorMessage)
		{
			if (!OpenReader(filePath, out var reader, out errorMessage))
				return false;
			reader.laszip_close_reader();
			return true;
		}

		#endregion

		#region Reading

		public static bool ReadLASZFile(string filePath, out List<PointCloudPoint> points, out laszip_header header, out string errorMessage, Action<string> progressUpdate = null)
		{
			var readPoints = new List<PointCloudPoint>();
			bool ok = ReadPoints(filePath, 1, "input", progressUpdate, (count, h) => readPoints.Capacity = count,
				(i, point, h) => readPoints.Add(LasLazUtilities.FromLazPoint(point, h)), out header, out errorMessage);
			points = ok ? readPoints : null;
			return ok;
		}

		/// <summary>
		/// Reads every decimationRate-th point (0 or 1: every point).
		/// </summary>
		public static bool ReadLASZFile(string filePath, uint decimationRate, ref List<PointCloudPoint> points, ref laszip_header header, out string errorMessage)
		{
			var readPoints = new List<PointCloudPoint>();
			if (!ReadPoints(filePath, decimationRate, "input", null, (count, h) => readPoints.Capacity = count,
				(i, point, h) => readPoints.Add(LasLazUtilities.FromLazPoint(point, h)), out var readHeader, out errorMessage))
				return false;
			points = readPoints;
			header = readHeader;
			return true;
		}

		public static bool ReadLASZFile(string filePath, out double[] xValues, out double[] yValues, out double[] zValues, out laszip_header header, out string errorMessage)
		{
			var reader = new LasPointReaderArray();
			bool ok = ReadLASZFile(filePath, reader, out header, out errorMessage);
			xValues = ok ? reader.XValues : null;
			yValues = ok ? reader.YValues : null;
			zValues = ok ? reader.ZValues : null;
			return ok;
		}

		/// <summary>
		/// Hands every point to the reader. fileId names the file in progress messages.
		/// </summary>
		public static bool ReadLASZFile(string filePath, ILasPointReader reader, out laszip_header header, out string errorMessage, Action<string> progressUpdate = null, string fileId = "input")
		{
			return ReadLASZFile(filePath, 1, reader, out header, out errorMessage, progressUpdate, fileId);
		}

		/// <summary>
		/// Hands every subsample-th point to the reader (0 or 1: every point).
		/// </summary>
		public static bool ReadLASZFile(string filePath, uint subsample, ILasPointReader reader, out laszip_header header, out string errorMessage, Action<string> progressUpdate = null, string fileId = "input")
		{
			return ReadPoints(filePath, subsample, fileId, progressUpdate, (count, h) => reader.InitialisePointCollection(count, h),
				(i, point, h) => reader.Add(point), out header, out errorMessage);
		}

		/// <summary>
		/// Reads every subsample-th point (0 or 1: every point) with its normal from the normals
		/// files of normalsFilesDirectory (as DllWrapper.ComputeLAZNormalsAndWriteToFiles writes
		/// them: each file holds its first point index, then for each of its points the normal's x, y
		/// and z followed by the index of its next point, none after the last).
		/// </summary>
		public static bool ReadLASZFileAndNormalsFiles(string filePath, uint subsample, string normalsFilesDirectory, ref List<PointCloudPoint> points, ref laszip_header header, ref string errorMessage)
		{
			List<PointCloudPoint> readPoints = null;
			laszip_header readHeader = null;
			if (!ReadLASZFile(filePath, subsample, ref readPoints, ref readHeader, out errorMessage))
				return false;
			long count = GetNumberOfPoints(readHeader);
			var normals = new double[count, 3];
			try
			{
				foreach (var file in Directory.GetFiles(normalsFilesDirectory))
				{
					using var normalsReader = new BinaryReader(File.OpenRead(file));
					int index = normalsReader.ReadInt32();
					while (true)
					{
						for (int axis = 0; axis < 3; axis++)
							normals[index, axis] = normalsReader.ReadDouble();
						if (normalsReader.BaseStream.Position == normalsReader.BaseStream.Length)
							break;
						index = normalsReader.ReadInt32();
					}
				}
			}
			catch (Exception ex)
			{
				errorMessage = "Error while reading the normals files: " + ex.Message;
				return false;
			}
			uint step = subsample > 1 ? subsample : 1;
			for (int i = 0; i < readPoints.Count; i++)
			{
				long pointIndex = i * (long)step;
				readPoints[i].NormalX = normals[pointIndex, 0];
				readPoints[i].NormalY = normals[pointIndex, 1];
				readPoints[i].NormalZ = normals[pointIndex, 2];
			}
			points = readPoints;
			header = readHeader;
			return true;
		}

		/// <summary>
		/// Reads every point into the reader and sorts the read positions by GPS time into the
		/// ordered, non-overlapping time sections (start and end inclusive); the positions in no
		/// section go to otherIndices.
		/// </summary>
		public static bool ReadLASZFileSplits(string filePath, ILasPointReader reader, List<(double Start, double End)> orderedNonOverlappingSections, out laszip_header header,
			out List<int>[] sectionIndices, out List<int> otherIndices, out string errorMessage, Action<string> progressUpdate = null)
		{
			var sections = orderedNonOverlappingSections.Select(x => new List<int>()).ToArray();
			var others = new List<int>();
			var starts = orderedNonOverlappingSections.Select(x => x.Start).ToArray();
			bool ok = ReadPoints(filePath, 1, "input", progressUpdate, (count, h) => reader.InitialisePointCollection(count, h),
				(i, point, h) =>
				{
					reader.Add(point);
					int section = Array.BinarySearch(starts, point.gps_time);
					if (section < 0)
						section = ~section - 1;
					if (section >= 0 && point.gps_time <= orderedNonOverlappingSections[section].End)
						sections[section].Add(i);
					else
						others.Add(i);
				}, out header, out errorMessage);
			sectionIndices = ok ? sections : null;
			otherIndices = ok ? others : null;
			return ok;
		}

		/// <summary>
		/// Reads the coordinates of the points at the given ascending positions.
		/// </summary>
		public static bool ReadSortedPointsFromLASZFile(string filePath, List<int> sortedIndices, out laszip_header header, out double[] xValues, out double[] yValues, out double[] zValues, out string errorMessage)
		{
			var x = new double[sortedIndices.Count];
			var y = new double[sortedIndices.Count];
			var z = new double[sortedIndices.Count];
			int next = 0;
			bool ok = ReadPoints(filePath, 1, "input", null, null, (i, point, h) =>
			{
				while (next < sortedIndices.Count && sortedIndices[next] == i)
				{
					x[next] = point.XFromPoint(h);
					y[next] = point.YFromPoint(h);
					z[next] = point.ZFromPoint(h);
					next++;
				}
			}, out header, out errorMessage);
			if (ok && next != sortedIndices.Count)
			{
				errorMessage = $"Point index {sortedIndices[next]} is not in {filePath} or the indices are not sorted";
				ok = false;
			}
			xValues = ok ? x : null;
			yValues = ok ? y : null;
			zValues = ok ? z : null;
			return ok;
		}

		#endregion

		#region Read and write

		/// <summary>
		/// Copies the points at the given ascending positions to a new file with the input's header.
		/// </summary>
		public static bool ReadAndWriteSortedPointsToLASZFile(string inputFilePath, string outputFilePath, List<int> sortedIndicesToWrite, out string errorMessage, Action<string> progressUpdate = null)
		{
			return ReadAndWriteSortedPointsToLASZFile(inputFilePath, outputFilePath, sortedIndicesToWrite, null, false, out errorMessage, progressUpdate);
		}

		/// <summary>
		/// Copies the points at the given ascending positions (null: every point) to a new file,
		/// each passed through modifyPoint(position, point) first. With colourOutput the output
		/// gets a point format with RGB, so that colours set by modifyPoint are kept.
		/// </summary>
		public static bool ReadAndWriteSortedPointsToLASZFile(string inputFilePath, string outputFilePath, List<int> sortedIndicesToWrite,
			Func<int, laszip_point, laszip_point> modifyPoint, bool colourOutput, out string errorMessage, Action<string> progressUpdate = null)
		{
			return ReadModifyWrite(inputFilePath, outputFilePath, header =>
			{
				var outputHeader = header.Clone();
				if (colourOutput)
					SetColourFormat(outputHeader);
				return outputHeader;
			}, sortedIndicesToWrite, modifyPoint, out errorMessage, progressUpdate);
		}

		/// <summary>
		/// Writes every point moved by a 4x4 rigid transformation matrix. The output offsets are set
		/// from the transformed bounds of the input so the scaled integers keep their precision.
		/// </summary>
		public static bool ReadTransformAndWritePointsToLASZFile(string inputFilePath, string outputFilePath, Matrix<double> transformationMatrix, out string errorMessage, Action<string> progressUpdate = null)
		{
			var m = transformationMatrix;
			laszip_header inputHeader = null;
			laszip_header outputHeader = null;
			return ReadModifyWrite(inputFilePath, outputFilePath, header =>
			{
				inputHeader = header;
				outputHeader = header.Clone();
				var bounds = new ThreeDRange();
				foreach (var cx in new[] { header.min_x, header.max_x })
					foreach (var cy in new[] { header.min_y, header.max_y })
						foreach (var cz in new[] { header.min_z, header.max_z })
						{
							Transform(m, cx, cy, cz, out var tx, out var ty, out var tz);
							bounds.UpdateExtents(tx, ty, tz);
						}
				outputHeader.x_offset = Math.Round((bounds.XMin + bounds.XMax) / 2);
				outputHeader.y_offset = Math.Round((bounds.YMin + bounds.YMax) / 2);
				outputHeader.z_offset = Math.Round((bounds.ZMin + bounds.ZMax) / 2);
				return outputHeader;
			}, null, (i, point) =>
			{
				Transform(m, point.XFromPoint(inputHeader), point.YFromPoint(inputHeader), point.ZFromPoint(inputHeader), out var x, out var y, out var z);
				point.X = (int)Math.Round((x - outputHeader.x_offset) / outputHeader.x_scale_factor);
				point.Y = (int)Math.Round((y - outputHeader.y_offset) / outputHeader.y_scale_factor);
				point.Z = (int)Math.Round((z - outputHeader.z_offset) / outputHeader.z_scale_factor);
				return point;
			}, out errorMessage, progressUpdate);
		}

		/// <summary>
		/// Splits one file by GPS time: each point whose time lies within a (file, start, end) span
		/// (inclusive) goes to that span's file, every other point to remainderFilePath (dropped
		/// when it is null or empty).
		/// </summary>
		public static bool ReadSplitAndWrite(string inputFilePath, List<Tuple<string, double, double>> timeSpanFiles, string remainderFilePath, ref string errorMessage, Action<string> progressUpdate = null)
		{
			if (!OpenReader(inputFilePath, out var reader, out var error))
			{
				errorMessage = error;
				return false;
			}
			var outputs = new List<(laszip_dll Writer, double Start, double End)>();
			laszip_dll remainder = null;
			try
			{
				foreach (var span in timeSpanFiles)
				{
					if (!OpenWriter(span.Item1, reader.header.Clone(), out var writer, out error))
					{
						errorMessage = error;
						return false;
					}
					outputs.Add((writer, span.Item2, span.Item3));
				}
				if (!string.IsNullOrEmpty(remainderFilePath) && !OpenWriter(remainderFilePath, reader.header.Clone(), out remainder, out error))
				{
					errorMessage = error;
					return false;
				}
				long count = GetNumberOfPoints(reader.header);
				progressUpdate?.Invoke($"Splitting {count:n0} points of {Path.GetFileName(inputFilePath)} by time...");
				for (long i = 0; i < count; i++)
				{
					if (reader.laszip_read_point() != 0)
					{
						errorMessage = $"Failed to read point {i} of {inputFilePath}: {reader.laszip_get_error()}";
						return false;
					}
					var target = remainder;
					foreach (var output in outputs)
					{
						if (reader.point.gps_time >= output.Start && reader.point.gps_time <= output.End)
						{
							target = output.Writer;
							break;
						}
					}
					if (target == null)
						continue;
					target.point = reader.point;
					if (target.laszip_write_point() != 0)
					{
						errorMessage = $"Failed to write point {i}: {target.laszip_get_error()}";
						return false;
					}
				}
				foreach (var output in outputs)
				{
					if (!CloseWriter(output.Writer, out error))
					{
						errorMessage = error;
						return false;
					}
				}
				if (remainder != null && !CloseWriter(remainder, out error))
				{
					errorMessage = error;
					return false;
				}
				outputs.Clear();
				remainder = null;
				return true;
			}
			finally
			{
				reader.laszip_clean();
				foreach (var output in outputs)
					output.Writer.laszip_clean();
				remainder?.laszip_clean();
			}
		}

		/// <summary>
		/// Writes the input points at the given positions, in the given order, with the values the
		/// cloud holds for them (coordinates, GPS time, intensity, colour and classification, where
		/// the cloud has that array for every point); their other fields stay as read. With
		/// updateOffsets the output offsets are centred on the extents of the points written.
		/// </summary>
		public static bool ReadWriteModifiedPointsToLASZFile(string inputFilePath, string outputFilePath, PointCloudData pointCloudData, ThreeDRange extents,
			int[] indicesToWrite, ref string errorMessage, bool updateOffsets = true, Action<string> progressUpdate = null)
		{
			return ReadWriteReclassifyPointsToLASZFile(inputFilePath, outputFilePath, pointCloudData, extents, indicesToWrite, Array.Empty<int>(), ref errorMessage, updateOffsets, progressUpdate);
		}

		/// <summary>
		/// As ReadWriteModifiedPointsToLASZFile, followed by the points at newPointIndices, which
		/// only the cloud holds (points added after the file was read, at indices past its points).
		/// </summary>
		public static bool ReadWriteReclassifyPointsToLASZFile(string inputFilePath, string outputFilePath, PointCloudData pointCloudData, ThreeDRange extents,
			int[] indicesToWrite, int[] newPointIndices, ref string errorMessage, bool updateOffsets = true, Action<string> progressUpdate = null)
		{
			var wanted = new HashSet<int>(indicesToWrite);
			var originals = new Dictionary<int, laszip_point>(indicesToWrite.Length);
			if (!ReadPoints(inputFilePath, 1, "input", progressUpdate, null, (i, point, h) =>
			{
				if (wanted.Contains(i))
					originals[i] = CopyPoint(point);
			}, out var header, out var error))
			{
				errorMessage = error;
				return false;
			}
			var missing = indicesToWrite.FirstOrDefault(i => !originals.ContainsKey(i), -1);
			if (missing >= 0)
			{
				errorMessage = $"Point index {missing} is not in {inputFilePath}";
				return false;
			}

			var outputHeader = header.Clone();
			if (updateOffsets && extents != null)
			{
				outputHeader.x_offset = Math.Round((extents.XMin + extents.XMax) / 2);
				outputHeader.y_offset = Math.Round((extents.YMin + extents.YMax) / 2);
				outputHeader.z_offset = Math.Round((extents.ZMin + extents.ZMax) / 2);
			}
			if (!OpenWriter(outputFilePath, outputHeader, out var writer, out error))
			{
				errorMessage = error;
				return false;
			}
			try
			{
				progressUpdate?.Invoke($"Writing {indicesToWrite.Length + newPointIndices.Length:n0} points to {Path.GetFileName(outputFilePath)}...");
				var written = indicesToWrite.Select(i => (Index: i, Point: originals[i]))
					.Concat(newPointIndices.Select(i => (Index: i, Point: new laszip_point())));
				var coordinates = new double[3];
				foreach (var (index, point) in written)
				{
					writer.point = point;
					if (Has(pointCloudData.XValues, index) && Has(pointCloudData.YValues, index) && Has(pointCloudData.ZValues, index))
					{
						coordinates[0] = pointCloudData.XValues[index];
						coordinates[1] = pointCloudData.YValues[index];
						coordinates[2] = pointCloudData.ZValues[index];
						writer.laszip_set_coordinates(coordinates);
					}
					else if (updateOffsets)
					{
						// Same position, expressed with the new offsets.
						coordinates[0] = point.XFromPoint(header);
						coordinates[1] = point.YFromPoint(header);
						coordinates[2] = point.ZFromPoint(header);
						writer.laszip_set_coordinates(coordinates);
					}
					if (Has(pointCloudData.GpsTime, index))
						point.gps_time = pointCloudData.GpsTime[index];
					if (Has(pointCloudData.Intensity, index))
						point.intensity = pointCloudData.Intensity[index];
					if (Has(pointCloudData.RGB, index) && pointCloudData.RGB[index] != null)
						Array.Copy(pointCloudData.RGB[index], point.rgb, Math.Min(3, pointCloudData.RGB[index].Length));
					if (Has(pointCloudData.Classifications, index))
						point.classification = pointCloudData.Classifications[index];
					if (writer.laszip_write_point() != 0)
					{
						errorMessage = $"Failed to write point {index} to {outputFilePath}: {writer.laszip_get_error()}";
						return false;
					}
				}
				bool closed = CloseWriter(writer, out error);
				writer = null;
				errorMessage = error;
				return closed;
			}
			finally
			{
				writer?.laszip_clean();
			}
		}

		#endregion

		#region Writing

		/// <summary>
		/// Writes the points with the header's version, point format, scale and offset.
		/// </summary>
		public static bool WriteLASZFile(string filePath, List<PointCloudPoint> points, laszip_header header, out string errorMessage, Action<string> progressUpdate = null)
		{
			progressUpdate?.Invoke($"Writing {points.Count:n0} points to {Path.GetFileName(filePath)}...");
			return WritePoints(filePath, header.Clone(), points, out errorMessage);
		}

		/// <summary>
		/// Writes the points with a point format that carries colour, so viewers show their RGB.
		/// </summary>
		public static bool WriteColouredFileForViewer(string filePath, IEnumerable<PointCloudPoint> points, laszip_header header, out string errorMessage)
		{
			var outputHeader = header.Clone();
			SetColourFormat(outputHeader);
			return WritePoints(filePath, outputHeader, points, out errorMessage);
		}

		/// <summary>
		/// Writes the points of the cloud at the given positions, in that order; the attributes the
		/// cloud lacks are written as zero. isColoured gives a point format with RGB. computedRange
		/// returns the extents of the points written.
		/// </summary>
		public static bool WriteLASZFile(string filePath, PointCloudData pointCloudData, int[] sortedIndicesToWrite, laszip_header header, bool isColoured, out string errorMessage, out ThreeDRange computedRange)
		{
			var outputHeader = header.Clone();
			if (isColoured)
				SetColourFormat(outputHeader);
			computedRange = new ThreeDRange();
			var range = computedRange;
			var points = sortedIndicesToWrite.Select(i =>
			{
				range.UpdateExtents(pointCloudData.XValues[i], pointCloudData.YValues[i], pointCloudData.ZValues[i]);
				return new PointCloudPoint(pointCloudData.XValues[i], pointCloudData.YValues[i], pointCloudData.ZValues[i],
					pointCloudData.Intensity?[i] ?? 0, pointCloudData.Classifications?[i] ?? 0, 0, pointCloudData.GpsTime?[i] ?? 0,
					pointCloudData.RGB?[i] ?? new ushort[3]);
			});
			return WritePoints(filePath, outputHeader, points, out errorMessage);
		}

		#endregion

		#region laszip

		private static bool OpenReader(string filePath, out laszip_dll reader, out string errorMessage)
		{
			reader = null;
			if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
			{
				errorMessage = $"Point cloud file not found: {filePath}";
				return false;
			}
			var dll = new laszip_dll();
			bool isCompressed = false;
			if (dll.laszip_open_reader(filePath, ref isCompressed) != 0)
			{
				errorMessage = $"Failed to open {filePath}: {dll.laszip_get_error()}";
				return false;
			}
			reader = dll;
			errorMessage = string.Empty;
			return true;
		}

		private static bool OpenWriter(string filePath, laszip_header header, out laszip_dll writer, out string errorMessage)
		{
			writer = new laszip_dll();
			writer.header = header;
			bool compress = string.Equals(Path.GetExtension(filePath), ".laz", StringComparison.OrdinalIgnoreCase);
			if (writer.laszip_open_writer(filePath, compress) != 0)
			{
				errorMessage = $"Failed to open {filePath} for writing: {writer.laszip_get_error()}";
				return false;
			}
			errorMessage = string.Empty;
			return true;
		}

		private static bool CloseWriter(laszip_dll writer, out string errorMessage)
		{
			if (writer.laszip_close_writer() != 0)
			{
				errorMessage = $"Failed to close the written file: {writer.laszip_get_error()}";
				return false;
			}
			errorMessage = string.Empty;
			return true;
		}

		/// <summary>
		/// Reads every step-th point, calling initialise with the number to come, then readPoint with
		/// each point's position in the file.
		/// </summary>
		private static bool ReadPoints(string filePath, uint step, string fileId, Action<string> progressUpdate,
			Action<int, laszip_header> initialise, Action<int, laszip_point, laszip_header> readPoint, out laszip_header header, out string errorMessage)
		{
			header = null;
			if (!OpenReader(filePath, out var reader, out errorMessage))
				return false;
			try
			{
				header = reader.header;
				long count = GetNumberOfPoints(header);
				if (step < 1)
					step = 1;
				if ((count + step - 1) / step > int.MaxValue)
				{
					errorMessage = $"Too many points to read in {filePath}: {count:n0}";
					return false;
				}
				progressUpdate?.Invoke($"Reading {count:n0} points from {fileId} file {Path.GetFileName(filePath)}...");
				initialise?.Invoke((int)((count + step - 1) / step), header);
				for (long i = 0; i < count; i++)
				{
					if (reader.laszip_read_point() != 0)
					{
						errorMessage = $"Failed to read point {i} of {filePath}: {reader.laszip_get_error()}";
						return false;
					}
					if (i % step == 0)
						readPoint(checked((int)i), reader.point, header);
				}
				return true;
			}
			finally
			{
				reader.laszip_clean();
			}
		}

		private static bool ReadModifyWrite(string inputFilePath, string outputFilePath, Func<laszip_header, laszip_header> outputHeader,
			List<int> sortedIndicesToWrite, Func<int, laszip_point, laszip_point> modifyPoint, out string errorMessage, Action<string> progressUpdate)
		{
			if (!OpenReader(inputFilePath, out var reader, out errorMessage))
				return false;
			laszip_dll writer = null;
			try
			{
				if (!OpenWriter(outputFilePath, outputHeader(reader.header), out writer, out errorMessage))
					return false;
				long count = GetNumberOfPoints(reader.header);
				progressUpdate?.Invoke($"Reading {count:n0} points from {Path.GetFileName(inputFilePath)} and writing {sortedIndicesToWrite?.Count ?? count:n0} to {Path.GetFileName(outputFilePath)}...");
				int next = 0;
				for (long i = 0; i < count; i++)
				{
					if (sortedIndicesToWrite != null && next >= sortedIndicesToWrite.Count)
						break;
					if (reader.laszip_read_point() != 0)
					{
						errorMessage = $"Failed to read point {i} of {inputFilePath}: {reader.laszip_get_error()}";
						return false;
					}
					if (sortedIndicesToWrite != null)
					{
						if (sortedIndicesToWrite[next] != i)
							continue;
						while (next < sortedIndicesToWrite.Count && sortedIndicesToWrite[next] == i)
							next++;
					}
					writer.point = modifyPoint == null ? reader.point : modifyPoint(checked((int)i), reader.point);
					if (writer.laszip_write_point() != 0)
					{
						errorMessage = $"Failed to write point {i} to {outputFilePath}: {writer.laszip_get_error()}";
						return false;
					}
				}
				if (sortedIndicesToWrite != null && next < sortedIndicesToWrite.Count)
				{
					errorMessage = $"Point index {sortedIndicesToWrite[next]} is not in {inputFilePath} or the indices are not sorted";
					return false;
				}
				bool closed = CloseWriter(writer, out errorMessage);
				writer = null;
				return closed;
			}
			finally
			{
				reader.laszip_clean();
				writer?.laszip_clean();
			}
		}

		private static bool WritePoints(string filePath, laszip_header header, IEnumerable<PointCloudPoint> points, out string errorMessage)
		{
			if (!OpenWriter(filePath, header, out var writer, out errorMessage))
				return false;
			try
			{
				var coordinates = new double[3];
				foreach (var p in points)
				{
					coordinates[0] = p.X;
					coordinates[1] = p.Y;
					coordinates[2] = p.Z;
					writer.laszip_set_coordinates(coordinates);
					writer.point.intensity = p.Intensity;
					writer.point.classification = p.Classification;
					writer.point.point_source_ID = p.SourceID;
					writer.point.gps_time = p.GpsTime;
					writer.point.user_data = p.UserData;
					if (p.RGB != null)
						Array.Copy(p.RGB, writer.point.rgb, Math.Min(3, p.RGB.Length));
					if (writer.laszip_write_point() != 0)
					{
						errorMessage = $"Failed to write a point to {filePath}: {writer.laszip_get_error()}";
						return false;
					}
				}
				bool closed = CloseWriter(writer, out errorMessage);
				writer = null;
				return closed;
			}
			finally
			{
				writer?.laszip_clean();
			}
		}

		private static bool Has<TValue>(TValue[] values, int index) => values != null && index < values.Length;

		private static laszip_point CopyPoint(laszip_point p)
		{
			return new laszip_point
			{
				X = p.X, Y = p.Y, Z = p.Z, intensity = p.intensity,
				return_number = p.return_number, number_of_returns = p.number_of_returns,
				scan_direction_flag = p.scan_direction_flag, edge_of_flight_line = p.edge_of_flight_line,
				classification = p.classification, synthetic_flag = p.synthetic_flag, keypoint_flag = p.keypoint_flag, withheld_flag = p.withheld_flag,
				scan_angle_rank = p.scan_angle_rank, user_data = p.user_data, point_source_ID = p.point_source_ID,
				extended_scan_angle = p.extended_scan_angle, extended_scanner_channel = p.extended_scanner_channel,
				extended_classification_flags = p.extended_classification_flags,
				extended_return_number = p.extended_return_number, extended_number_of_returns = p.extended_number_of_returns,
				gps_time = p.gps_time, rgb = (ushort[])p.rgb.Clone(), wave_packet = (byte[])p.wave_packet.Clone(),
				num_extra_bytes = p.num_extra_bytes, extra_bytes = (byte[])p.extra_bytes?.Clone()
			};
		}

		/// <summary>
		/// Gives the header the point format with the same fields plus RGB (and NIR for waveform
		/// format 9), growing the record length by the added fields so extra bytes stay as they are.
		/// </summary>
		private static void SetColourFormat(laszip_header header)
		{
			byte format = header.point_data_format;
			byte colourFormat = format switch { 0 => 2, 1 => 3, 4 => 5, 6 => 7, 9 => 10, _ => format };
			if (colourFormat == format)
				return;
			header.point_data_format = colourFormat;
			if (header.point_data_record_length != 0)
				header.point_data_record_length += (ushort)(format == 9 ? 8 : 6);
		}

		private static void Transform(Matrix<double> m, double x, double y, double z, out double tx, out double ty, out double tz)
		{
			tx = m[0, 0] * x + m[0, 1] * y + m[0, 2] * z + m[0, 3];
			ty = m[1, 0] * x + m[1, 1] * y + m[1, 2] * z + m[1, 3];
			tz = m[2, 0] * x + m[2, 1] * y + m[2, 2] * z + m[2, 3];
		}

		#endregion
	}
}
