using System.Linq;
using System.Collections.Generic;
using GarviTor.Classifiers;
using GarviTor.General.Comparers;
using GarviTor.General.Logging;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.LASZ;
using laszip.net;
using System;
namespace GarviTor.Tools.DataCleaning.Common;

public static class DataCleaningReadWrites
{
	/// <summary>
	/// Copies the chosen input points to the output with only the classification replaced from the
	/// classifier.
	/// </summary>
	public static bool WritePointCloud(Classifier classifiedData, int[] indicesToWrite, string inputFilePath, string outputFilePath, out string errorMessage,  Logger m_Logger = null)
	{
		m_Logger?.Info("Writing processed point cloud data...");
		Func<int, laszip_point, laszip_point> updateOutputWithClassifications = (i, x) =>
		{
			x.classification = classifiedData.Classifications[i];
			return x;
		};

		errorMessage = string.Empty;
		if (!LASZFileReadWrite.ReadAndWriteSortedPointsToLASZFile(
			inputFilePath, outputFilePath, indicesToWrite.ToList(),
			updateOutputWithClassifications, true, out errorMessage, m_Logger == null ? null : new Action<string>(m_Logger.Info)))
			return false;

		return true;
	}

	public static bool WritePointCloud(PointCloudData pointCloudData, int[] indicesToWrite,
	bool[] interoplatedData, int originalLength,
	string inputFilePath, string outputFilePath, out string errorMessage,  Logger m_Logger = null, bool updateOffsets = true)
	{
		m_Logger?.Info("Writing processed point cloud data...");

		//For the point cloud data to write to lasz we need the 3D range as at this point the active indices may not have constant gps sorted values
		var croppedExtent = ThreeDRange.Create(pointCloudData.XValues, pointCloudData.YValues, pointCloudData.ZValues);

		errorMessage = string.Empty;

		//If there were no interpolated points, then write 
		if (pointCloudData.XValues.Length == originalLength)
		{
			//ensure the point cloud is sorted by gps time when written to files as only a few files actually enforce this first
			if (pointCloudData.GpsTime != null && pointCloudData.GpsTime.Length != 0)
				Array.Sort(indicesToWrite, new DoubleArrayAscendingComparer(pointCloudData.GpsTime));

			if (!LASZFileReadWrite.ReadWriteModifiedPointsToLASZFile(
				inputFilePath, outputFilePath, pointCloudData,
				croppedExtent, indicesToWrite, ref errorMessage, updateOffsets, m_Logger == null ? null : new Action<string>(m_Logger.Info)))
				return false;
		}
		else
		{
			//Partition the indices into non-interpolated and those representing an interpolated value
			var partitionedIndices = new List<int>();
			var interpolatedIndices = new List<int>();
			// Indices past the original length can only be interpolated points, and the flag array
			// is indexed by the same position.
			for (var i = 0; i < indicesToWrite.Length; i++)
			{
				var index = indicesToWrite[i];
				if (interoplatedData[index] == false)
					partitionedIndices.Add(index);
				else
					interpolatedIndices.Add(index);
			}

			//Ensure the interpolated indices are sorted by GPS time and apply the reclassify to the original
			var reclassifyIndices = interpolatedIndices.ToArray();
			// Only the interpolated indices are put in GPS time order; the others keep the sorted
			// file order from the caller.
			Array.Sort(reclassifyIndices, new DoubleArrayAscendingComparer(pointCloudData.GpsTime));
			if (!LASZFileReadWrite.ReadWriteReclassifyPointsToLASZFile(
				inputFilePath, outputFilePath, pointCloudData, croppedExtent,
				partitionedIndices.ToArray(), reclassifyIndices, ref errorMessage, updateOffsets, m_Logger == null ? null : new Action<string>(m_Logger.Info)))
				return false;
		}

		return true;
	}

	/// <summary>
	/// Reads only the data types the pipeline needs; fails with distinct messages for an empty file
	/// and for no points within the extents.
	/// </summary>
	public static bool ReadPointCloud(string inputFilePath,
	List<LasPointDataTypes> requiredDataTypes, byte[] firstClassificationsToExclude,
	ThreeDRange constrainedExtents,
	out PointCloudData pointCloudData, out Classifier classifier,
	out string errorMessage,  Logger m_Logger = null)
	{
		m_Logger?.Info("Reading point cloud data...");

		//Create the reader to read the LAZ file
		var reader = new DataCleanerPointReader
		{
			ReadXYZ = requiredDataTypes.Contains(LasPointDataTypes.XYZ),
			ReadGpsTime = requiredDataTypes.Contains(LasPointDataTypes.GpsTime),
			ReadIntensity = requiredDataTypes.Contains(LasPointDataTypes.Intensity),
			ReadRGB = requiredDataTypes.Contains(LasPointDataTypes.RGB)
		};
		if (firstClassificationsToExclude != null)
			reader.SetClassificationsToExclude(firstClassificationsToExclude);
		if (constrainedExtents != null)
			reader.SetExtentsConstraint(constrainedExtents);

		//Open the las file and read the points
		var header = default(laszip_header);
		errorMessage = string.Empty;
		if (!LASZFileReadWrite.ReadLASZFile(inputFilePath, reader, out header, out errorMessage, m_Logger == null ? null : new Action<string>(m_Logger.Info), "input"))
		{
			pointCloudData = null;
			classifier = null;
			return false;
		}

		//Check the file is not empty
		if (reader.Count < 1)
		{
			errorMessage = constrainedExtents == null ? "No data points in point cloud file." : "No data points within extents.";
			pointCloudData = null;
			classifier = null;
			return false;
		}

		//Extract and classifier and the point cloud data from the reader
		pointCloudData = new PointCloudData
		{
			XValues = reader.XValues,
			YValues = reader.YValues,
			ZValues = reader.ZValues,
			Intensity = reader.Intensity,
			GpsTime = reader.GpsTime,
			RGB = reader.RGB,
			Classifications = reader.Classifications
		};
		// The classifier shares the reader's arrays rather than copying them, so reclassification
		// updates the same classifications array held by the point cloud data.
		classifier = new Classifier(reader.Classifications, reader.ActiveIndices, reader.ActiveIndicesCount, reader.ExcludedIndices, reader.ExcludedIndicesCount);
		return true;
	}
}
