using System;

namespace GarviTor.Spatial
{
	/// <summary>
	/// A cloud held as one array per attribute, all indexed by point. Attributes that were not
	/// read or computed stay null. Derived clouds add arrays of their own by overriding the
	/// protected resize, append, copy and size members.
	/// </summary>
	public class PointCloudData
	{
		public double[] XValues { get; set; }
		public double[] YValues { get; set; }
		public double[] ZValues { get; set; }
		public double[] GpsTime { get; set; }
		public ushort[] Intensity { get; set; }
		public ushort[][] RGB { get; set; }
		public byte[] Classifications { get; set; }
		public double[] NormalX { get; set; }
		public double[] NormalY { get; set; }
		public double[] NormalZ { get; set; }
		public int[] RowIndices { get; set; }
		public int[] ColumnIndices { get; set; }
		public double[] SphericalRange { get; set; }
		public double[] SphericalAzimuth { get; set; }
		public double[] SphericalElevation { get; set; }

		public PointCloudData() { }

		/// <summary>
		/// Shares the arrays of the source cloud (no copy is made).
		/// </summary>
		public PointCloudData(PointCloudData pointCloudData)
		{
			XValues = pointCloudData.XValues;
			YValues = pointCloudData.YValues;
			ZValues = pointCloudData.ZValues;
			GpsTime = pointCloudData.GpsTime;
			Intensity = pointCloudData.Intensity;
			RGB = pointCloudData.RGB;
			Classifications = pointCloudData.Classifications;
			NormalX = pointCloudData.NormalX;
			NormalY = pointCloudData.NormalY;
			NormalZ = pointCloudData.NormalZ;
			RowIndices = pointCloudData.RowIndices;
			ColumnIndices = pointCloudData.ColumnIndices;
			SphericalRange = pointCloudData.SphericalRange;
			SphericalAzimuth = pointCloudData.SphericalAzimuth;
			SphericalElevation = pointCloudData.SphericalElevation;
		}

		/// <summary>
		/// Sets every present array to newCloudSize points, keeping the leading points; added
		/// points get zero values and their own (black) colour array.
		/// </summary>
		public void ResizeArrays(int newCloudSize)
		{
			ResizeAllArrays(newCloudSize);
		}

		/// <summary>
		/// Adds the points of another cloud after this cloud's points. An attribute present on only
		/// one side is kept, with default values for the points of the side that lacked it.
		/// </summary>
		public void Append<T>(T inputData) where T : PointCloudData
		{
			BlockAppend(GetCloudSize(), inputData, inputData.GetCloudSize());
		}

		protected virtual void ResizeAllArrays(int newCloudSize)
		{
			XValues = Resize(XValues, newCloudSize);
			YValues = Resize(YValues, newCloudSize);
			ZValues = Resize(ZValues, newCloudSize);
			GpsTime = Resize(GpsTime, newCloudSize);
			Intensity = Resize(Intensity, newCloudSize);
			int oldRgbSize = RGB?.Length ?? 0;
			RGB = Resize(RGB, newCloudSize);
			for (int i = oldRgbSize; i < (RGB?.Length ?? 0); i++)
				RGB[i] = new ushort[3];
			Classifications = Resize(Classifications, newCloudSize);
			NormalX = Resize(NormalX, newCloudSize);
			NormalY = Resize(NormalY, newCloudSize);
			NormalZ = Resize(NormalZ, newCloudSize);
			RowIndices = Resize(RowIndices, newCloudSize);
			ColumnIndices = Resize(ColumnIndices, newCloudSize);
			SphericalRange = Resize(SphericalRange, newCloudSize);
			SphericalAzimuth = Resize(SphericalAzimuth, newCloudSize);
			SphericalElevation = Resize(SphericalElevation, newCloudSize);
		}

		protected virtual void BlockAppend<T>(int originalCloudSize, T inputData, int inputDataSize) where T : PointCloudData
		{
			XValues = AppendArray(XValues, originalCloudSize, inputData.XValues, inputDataSize);
			YValues = AppendArray(YValues, originalCloudSize, inputData.YValues, inputDataSize);
			ZValues = AppendArray(ZValues, originalCloudSize, inputData.ZValues, inputDataSize);
			GpsTime = AppendArray(GpsTime, originalCloudSize, inputData.GpsTime, inputDataSize);
			Intensity = AppendArray(Intensity, originalCloudSize, inputData.Intensity, inputDataSize);
			RGB = AppendArray(RGB, originalCloudSize, inputData.RGB, inputDataSize);
			Classifications = AppendArray(Classifications, originalCloudSize, inputData.Classifications, inputDataSize);
			NormalX = AppendArray(NormalX, originalCloudSize, inputData.NormalX, inputDataSize);
			NormalY = AppendArray(NormalY, originalCloudSize, inputData.NormalY, inputDataSize);
			NormalZ = AppendArray(NormalZ, originalCloudSize, inputData.NormalZ, inputDataSize);
			RowIndices = AppendArray(RowIndices, originalCloudSize, inputData.RowIndices, inputDataSize);
			ColumnIndices = AppendArray(ColumnIndices, originalCloudSize, inputData.ColumnIndices, inputDataSize);
			SphericalRange = AppendArray(SphericalRange, originalCloudSize, inputData.SphericalRange, inputDataSize);
			SphericalAzimuth = AppendArray(SphericalAzimuth, originalCloudSize, inputData.SphericalAzimuth, inputDataSize);
			SphericalElevation = AppendArray(SphericalElevation, originalCloudSize, inputData.SphericalElevation, inputDataSize);
		}

		protected virtual void BlockCopy(int sourceIndex, int destinationIndex, int length)
		{
			Copy(XValues, sourceIndex, destinationIndex, length);
			Copy(YValues, sourceIndex, destinationIndex, length);
			Copy(ZValues, sourceIndex, destinationIndex, length);
			Copy(GpsTime, sourceIndex, destinationIndex, length);
			Copy(Intensity, sourceIndex, destinationIndex, length);
			Copy(RGB, sourceIndex, destinationIndex, length);
			Copy(Classifications, sourceIndex, destinationIndex, length);
			Copy(NormalX, sourceIndex, destinationIndex, length);
			Copy(NormalY, sourceIndex, destinationIndex, length);
			Copy(NormalZ, sourceIndex, destinationIndex, length);
			Copy(RowIndices, sourceIndex, destinationIndex, length);
			Copy(ColumnIndices, sourceIndex, destinationIndex, length);
			Copy(SphericalRange, sourceIndex, destinationIndex, length);
			Copy(SphericalAzimuth, sourceIndex, destinationIndex, length);
			Copy(SphericalElevation, sourceIndex, destinationIndex, length);
		}

		/// <summary>
		/// Number of points: the length of the first array present.
		/// </summary>
		protected virtual int GetCloudSize()
		{
			return XValues?.Length ?? YValues?.Length ?? ZValues?.Length ?? GpsTime?.Length ?? Intensity?.Length ?? RGB?.Length
				?? Classifications?.Length ?? NormalX?.Length ?? RowIndices?.Length ?? SphericalRange?.Length ?? 0;
		}

		/// <summary>
		/// Appends inputSize values of input after the first originalSize values of array. When
		/// both are null the array stays null.
		/// </summary>
		protected static void Append<TValue>(ref TValue[] array, int originalSize, TValue[] input, int inputSize)
		{
			array = AppendArray(array, originalSize, input, inputSize);
		}

		private static TValue[] AppendArray<TValue>(TValue[] array, int originalSize, TValue[] input, int inputSize)
		{
			if (array == null && input == null)
				return null;
			var result = new TValue[originalSize + inputSize];
			if (array != null)
				Array.Copy(array, result, Math.Min(array.Length, originalSize));
			if (input != null)
				Array.Copy(input, 0, result, originalSize, Math.Min(input.Length, inputSize));
			return result;
		}

		private static TValue[] Resize<TValue>(TValue[] array, int size)
		{
			if (array != null)
				Array.Resize(ref array, size);
			return array;
		}

		private static void Copy<TValue>(TValue[] array, int sourceIndex, int destinationIndex, int length)
		{
			if (array != null)
				Array.Copy(array, sourceIndex, array, destinationIndex, length);
		}
	}
}
