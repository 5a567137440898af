/*
 * Holds a point cloud as read: the laszip header alongside the list of points. Both are settable,
 * so a caller can swap in edited points before writing.
 */
using GarviTor.Spatial;
using laszip.net;
using System.Collections.Generic;

namespace GarviTor.DataFiles.Files
{
	public class LaszFileContents
	{
		// Contents of points file
		public laszip_header PointCloudFileHeader { get; set; }

		// Points of point
		public List<PointCloudPoint> PointCloudFilePoints { get; set; }

		public LaszFileContents(laszip_header pointCloudFileHeader, List<PointCloudPoint> pointCloudFilePoints)
		{
			PointCloudFileHeader = pointCloudFileHeader;
			PointCloudFilePoints = pointCloudFilePoints;
		}
	}
}
