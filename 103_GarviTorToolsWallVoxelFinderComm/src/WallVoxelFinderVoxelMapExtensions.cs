using GarviTor.VoxelMaps;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarviTor.Tools.WallVoxelFinder.Common {

	public static class WallVoxelFinderVoxelMapExtensions {

		/// <summary>
		/// These values only select a colour from the table below.
		/// </summary>
		private enum VoxelWallClassification {
			Unpopulated = 0,
			NotAWall = 1,
			Wall = 2
		}

		private static readonly Dictionary<VoxelWallClassification, ushort[]> s_WallClassifiedPointColours = new(){
			{ VoxelWallClassification.Unpopulated, VoxelMapBase.Black},
			{ VoxelWallClassification.NotAWall, VoxelMapBase.Grey},
			{ VoxelWallClassification.Wall, VoxelMapBase.Green},
		};

		/// <summary>
		/// Each voxel is a list of indices into PointCloudPoints and normalZs. Points in null
		/// voxels keep their existing colour.
		/// </summary>
		public static void FindWalls(this IndexedVoxelMap voxelMap, double[] normalZs, uint stackCountThreshold, double normalHorizontalThreshold) {
			//keep track of populated voxels
			var voxelIndicesToCheck = new List<int[]>();

			//keep a count of how many stacks we have on a 2 dimensional plane
			var stackCount = new int[voxelMap.XBinCount][];

			//loop through the three dimensions
			//do not user foreach, we need the indices
			for (int x = 0; x < voxelMap.XBinCount; x++) {
				// One counter per x-y column, counting vertical populated cubes across all z.
				stackCount[x] = new int[voxelMap.YBinCount];
				for (int y = 0; y < voxelMap.YBinCount; y++) {
					for (int z = 0; z < voxelMap.ZBinCount; z++) {

						//get voxel at indices
						var voxel = voxelMap.MapData[x][y][z];

						//if there is anything there at all we will proceed
						//otherwise, nothing left to do.
						if (voxel is not null) {

							//check if it has more forlks than the defined threshold
							if (voxel.Count >= voxelMap.PopulatedThreshold) {

								//there are several ways to find the wall, this just take the normal into account
								//if the vertical component(z) is <= a given threshold, we count this as wall.
								//the abs value is very important, as the z-component of the normal can point in both
								//directions.
								//to then see if we have stack of voxels counting towards a wall candidate, we keep
								//track of the x-y indices, but have z free since we only take horizontals into consideration
								if (voxel.Select(x => Math.Abs(normalZs[x])).Average() <= normalHorizontalThreshold) {
									// The cube is held for a second pass, because its column total
									// is only known after the whole column has been scanned.
									voxelIndicesToCheck.Add(new int[] { x, y, z });
									// The count ignores gaps. Candidate cubes at z = 0, 4 and 9
									// give a count of 3, just as adjacent ones would.
									stackCount[x][y]++;
								} else {
									//are normals are way off to point off as a wall, we simply classify it as not a wall
									voxel.ForEach(x => voxelMap.PointCloudPoints[x].RGB = s_WallClassifiedPointColours[VoxelWallClassification.NotAWall]);
								}
							} else {
								//even if the cloud has data, it isn't at the point where it should be regarded as a wall
								voxel.ForEach(x => voxelMap.PointCloudPoints[x].RGB = s_WallClassifiedPointColours[VoxelWallClassification.Unpopulated]);
							}
						}
					}
				}
			}

			//We now have potential wall voxels left, but we want to check if they actually are part of a wall. 
			//this is where the stackcount comes in. If the stackcount(keeping track of how many has x-y coincidences with a defined threshold)
			//we have a wall. Otherwise we do not.
			voxelIndicesToCheck.ForEach(v => {
				var (x, y, z) = (v[0], v[1], v[2]);
				var voxel = voxelMap.MapData[x][y][z];
				// Every candidate in a column gets the same verdict. With the default of 3, a
				// column needs at least three vertical cubes before any of its points turn green.
				if (stackCount[x][y] >= stackCountThreshold) {
					voxel.ForEach(p => voxelMap.PointCloudPoints[p].RGB = s_WallClassifiedPointColours[VoxelWallClassification.Wall]);
				} else {
					voxel.ForEach(p => voxelMap.PointCloudPoints[p].RGB = s_WallClassifiedPointColours[VoxelWallClassification.NotAWall]);
				}
			});
		}
	}
}
