using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.General.Extensions;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.PCL;
using GarviTor.VoxelMaps;
using GarviTor.Utilities.FileHandling;
using laszip.net;

namespace GarviTor.Tools.WallVoxelFinder.Common {

	/// <summary>
	/// Performs the bulk of the tool calculations by wrapping up a number of services
	/// </summary>
	public class WallFinderCalcs {

		/// <summary>
		/// Neighbour count passed to the normal estimation, so each normal is fitted from up to
		/// this many nearby points.
		/// </summary>
		private const uint s_NormalNeighbourSearch = 100;
		private const uint s_DefaultPopulatedThreshold = 6;
		/// <summary>
		/// Cube edge length in cloud units. At 0.4, a wall 4 units tall spans 10 stacked cubes.
		/// </summary>
		private const double s_DefaultCubeSize = 0.4;
		private const uint s_DefaultStackCount = 3;
		/// <summary>
		/// Upper limit on the absolute averaged normal Z for a cube to count as vertical. For unit
		/// normals, 0.1 is about 5.7 degrees from horizontal.
		/// </summary>
		private const double s_DefaultVerticalThreshold = 0.1;

		/// <summary>
		/// Provides a Action that can be used to report progress, or status information to any user interface.
		/// </summary>
		private readonly System.Action<string> m_ProgressUpdater;

		/// <summary>
		/// Constructs the underlying calculator class
		/// </summary>
		/// <param name="progressUpdater">An optional action to attach to provide user performance feedback actions. No feedback is given when omitted</param>
		public WallFinderCalcs(System.Action<string> progressUpdater = null) {
			// May be null. Every report below uses ?.Invoke, so nothing is sent in that case.
			m_ProgressUpdater = progressUpdater;
		}

		/// <summary>
		/// Performs the wall finder calculations
		/// </summary>
		/// <param name="cloudToClassifyIn"></param>
		/// <param name="revoTrajectoryFilepath"></param>
		/// <param name="classifiedPointCloudFileOut"></param>
		/// <param name="extents"></param>
		/// <param name="cubeSize"></param>
		/// <param name="populatedThreshold"></param>
		/// <param name="stackCount"></param>
		/// <param name="verticalThreshold"></param>
		/// <param name="errorMessage"></param>
		/// <returns>true success. Alse see <paramref name="errorMessage"/></returns>
		public bool FindWalls(string cloudToClassifyIn, string revoTrajectoryFilepath,
							  string classifiedPointCloudFileOut, ThreeDRange extents,
							  double? cubeSize, uint? populatedThreshold, uint? stackCount,
							  double? verticalThreshold, out string errorMessage) {
			//just make sure we have some input values
			if (cubeSize is null) {
				// Null arguments fall back to the defaults here, so the later .Value reads never
				// see null.
				cubeSize = s_DefaultCubeSize;
			}
			if (populatedThreshold is null) {
				populatedThreshold = s_DefaultPopulatedThreshold;
			}
			if (stackCount is null) {
				stackCount = s_DefaultStackCount;
			}
			if (verticalThreshold is null) {
				verticalThreshold = s_DefaultVerticalThreshold;
			}

			//just because we can easily in this case. Large point cloud, we wouldn't do this as you may fish an error after 8 mins of processing
			//won't even check correct LASZ/LAZ file extension
			if (!FileUtilities.ValidateFileForReading(cloudToClassifyIn, "point cloud", out errorMessage)) {
				// The input is checked before any heavy work, so a bad path fails at once rather
				// than after a long read.
				return false;
			}

			//create the output folder if it's not there
			if (!string.IsNullOrEmpty(classifiedPointCloudFileOut)) {
				// The folder is only created when an output path is given.
				if (!FolderUtilities.CreateFolderForFile(classifiedPointCloudFileOut, "classified cloud", out errorMessage)) {
					return false;
				}
			}

			m_ProgressUpdater?.Invoke("Reading point cloud....");

			DateTime startTimeFinding = DateTime.Now;
			
			// The order of pcpCloud is the shared index space. Normals and voxel contents all
			// refer to points by their position in this list.
			if (!LASZFileReadWrite.ReadLASZFile(cloudToClassifyIn, out List<PointCloudPoint> pcpCloud, out laszip_header header, out errorMessage)) {
				return false;
			}

			m_ProgressUpdater?.Invoke(startTimeFinding.FormatProcessingTime("Point cloud read time"));
			m_ProgressUpdater?.Invoke("Voxelising point cloud data....");
			startTimeFinding = DateTime.Now;

			//built-in IVoxelMap
			var voxelMap = new IndexedVoxelMap(pcpCloud, cubeSize.Value, populatedThreshold.Value);

			//the point cloud extents can only be known after the point cloud is read, but is an absolute requiremnt for the VoxelMap object we need here
			if (!voxelMap.CalculateVoxelEdges(extents, out errorMessage)) {
				return false;
			}

			//bins the data
			if (!voxelMap.ProcessData(out errorMessage)) {
				return false;
			}
			m_ProgressUpdater?.Invoke(startTimeFinding.FormatProcessingTime("Voxelising time"));
			m_ProgressUpdater?.Invoke("Calculating surface normals....");

			startTimeFinding = DateTime.Now;

			//pcl wrapper
			if (!DllWrapper.CalculateNormals(pcpCloud, s_NormalNeighbourSearch, out List<GeoXYZDataPoint> cloudNormals, out errorMessage)) {
				return false;
			}

			m_ProgressUpdater?.Invoke(startTimeFinding.FormatProcessingTime("Normal calculation time"));
			m_ProgressUpdater?.Invoke("Rotating Normals....");
			startTimeFinding = DateTime.Now;

			// The normals must match pcpCloud in count and order, because RotateNormals pairs them
			// by index and flips entries in place.
			if (!RotateNormals(revoTrajectoryFilepath, pcpCloud, cloudNormals, out errorMessage)) {
				return false;
			}
			m_ProgressUpdater?.Invoke(startTimeFinding.FormatProcessingTime("Normal rotation time"));

			//divest to a double array, since we only need the z's anyway
			double[] normalZs = cloudNormals.Select(x => x.Z).ToArray();

			// normalZs[i] belongs to point i, which is how the voxel point indices look up their
			// normal.
			m_ProgressUpdater?.Invoke("Finding Walls....");
			startTimeFinding = DateTime.Now;

			//Calculate voxel classifications and point cloud colouring.
			voxelMap.FindWalls(normalZs, stackCount.Value, verticalThreshold.Value);

			m_ProgressUpdater?.Invoke(startTimeFinding.FormatProcessingTime("Wall identification time"));
			m_ProgressUpdater?.Invoke("Writing point cloud....");
			startTimeFinding = DateTime.Now;

			//writes out the coloured point cloud to a .laz file
			if (!LASZFileReadWrite.WriteColouredFileForViewer(classifiedPointCloudFileOut, pcpCloud, header, out errorMessage)) {
				return false;
			}

			m_ProgressUpdater?.Invoke(startTimeFinding.FormatProcessingTime("Point cloud write time"));
	
			return true;
		}

		/// <summary>
		/// Flips the normals so that they face the trajectory position the points were captured from
		/// </summary>
		/// <param name="revoTrajectoryFilepath"></param>
		/// <param name="cloudPoints"></param>
		/// <param name="normals"></param>
		/// <param name="errorMessage"></param>
		/// <returns></returns>
		private bool RotateNormals(string revoTrajectoryFilepath, List<PointCloudPoint> cloudPoints, List<GeoXYZDataPoint> normals, out string errorMessage) {
			errorMessage = "";
			if (!RevoTrajectoryPoint.CreateFromFile(revoTrajectoryFilepath, out RevoTrajectoryPoint[] trajectory, out errorMessage)) {
				return false;
			}

			//init variables used in following loop
			RevoTrajectoryPoint currentPoint = trajectory[0];
			// Both the cloud and the trajectory must be in ascending time order, since a single
			// forward pass over cloudIndex pairs them.
			double currentTimestamp = currentPoint.TimeStamp;
			int cloudCount = cloudPoints.Count();
			int trajectoryLength = trajectory.Length;
			int cloudIndex = 0;

			//we need to step through the cloud to where the cloud points have an equal or greater timestamp than the trajectory point
			while (cloudIndex < cloudCount && cloudPoints[cloudIndex].GpsTime < currentTimestamp) {
				// Points timed before the first trajectory point are skipped and keep their normal
				// as computed.
				cloudIndex++;
			}
			if (cloudIndex >= cloudCount) {
				errorMessage = "No point cloud points are timed at or after the start of the trajectory";
				return false;
			}

			//since we know the next trajectory point, we can get all the cloud points between them and rotate them by the same translation.
			//The step through procedure helps us not to waste time looping through a large cloud each time
			//also means we have to start at trajectory[0] to archieve this.
			for (int iTrajectory = 0; iTrajectory < trajectoryLength - 1; iTrajectory++) {

				//This is a little messy, as the backing WallFinder used timestamp to relate keyframes to trajectory point. So we keep the originals
				//We're before the trajectory[0] point
				//timestamps are moved to the second trajetory point
				//The point cloud is therefore relevant to the first trajectory point [0] as an origin.
				RevoTrajectoryPoint trajectoryPointOriginalPosition = currentPoint;
				// Points with times in [t(i), t(i+1)) are tested against trajectory[i], the
				// position at the start of their interval.
				currentPoint = trajectory[iTrajectory + 1];
				currentTimestamp = currentPoint.TimeStamp;

				List<int> indicesTransformed = new();
				bool cloudFinished = false;
				//These cloud points between the original trajectory point until theoriginal secondary trajectory point.

				//collect all the point cloud indices (to the normals list)
				while (cloudPoints[cloudIndex].GpsTime < currentTimestamp) {
					//add the point, move to the next cloud point
					indicesTransformed.Add(cloudIndex++);
					// Stops at the end of the cloud so the next GpsTime read cannot run past the
					// list.
					if (cloudIndex >= cloudCount) {
						//we're done once these points are handled
						cloudFinished = true;
						break;
					}
				}

				//if we have points beween these two elements, we perform a rotation from
				//the original trajectory position towards the normal of these points.
				if (indicesTransformed.Count() > 0) {
					// All points in the interval share one scanner origin, which is the original
					// trajectory point.
					foreach (var index in indicesTransformed) {
						//get the cloud point from this iteration
						var cloudPoint = cloudPoints[index];

						var normal = normals[index];

						//calculate the translation from the cloud point to the trajectory point
						var x = trajectoryPointOriginalPosition.X - cloudPoint.X;
						var y = trajectoryPointOriginalPosition.Y - cloudPoint.Y;
						var z = trajectoryPointOriginalPosition.Z - cloudPoint.Z;

						//yz in Cross product of vector and normal
						var yc = y * normal.Z - z * normal.Y;

						//zx
						var zc = z * normal.X - x * normal.Z;

						//xy
						var xc = x * normal.Y - y * normal.X;


						//rest is just a dot product of a normalised vector and the normal (with a twist)
						var lenght = Math.Sqrt(yc * yc + zc * zc + xc * xc);
						// The cross product length is never negative, so Atan2 returns an angle in
						// [0, PI]. Only the upper bound below can trigger.
						var dotProduct = x * normal.X + y * normal.Y + z * normal.Z;
						// Example: from the point to the scanner is (1,0,0) and the normal is
						// (-1,0,0). The cross product is 0 and the dot product is -1, so the angle
						// is PI and the normal gets flipped.
						var angle = Math.Atan2(lenght, dotProduct);

						//somewhere between -0.5*PI and 0.5*PI, the voxelsystem will use this normal for its point, 
						//so if it's greater than 0.5 Pi, or less than -0.5 PI, we should flip it.
						if (angle is > Math.PI / 2.0 or < (-Math.PI) / 2.0) {
							// After this the normal lies within 90 degrees of the direction
							// towards the scanner.
							normals[index] = -normals[index];
						}
					}
				}

				if (cloudFinished) {
					// Returns once every cloud point has been handled. Points timed after the last
					// trajectory point are never reached and keep their unflipped normals.
					return true;
				}
			}

			//if we return in the loop when the last point was found, this is redundant as reaching
			//here would mean we don't have trajectory after the last point of the cloud. if we don't return in the loop because trajectory ran out
			//first, then we also have nothing to do, so just return...
			return true;
		}
	}
}
