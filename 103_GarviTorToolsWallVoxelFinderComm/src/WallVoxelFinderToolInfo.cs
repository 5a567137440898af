/*
 * Supplies the wall voxel finder's licensing details by overriding ApplicationLicenceInfo with a
 * display title, a Wibu product value and a Velnonor product description.
 */
using GarviTor.Licensing.Utilities;
using static GarviTor.Licensing.Utilities.WibuLicensing;

namespace GarviTor.Tools.WallVoxelFinder.Common {

	public class WallVoxelFinderToolInfo : ApplicationLicenceInfo {

		public override string ApplicationTitle => "GarviTor Wall Voxel Finder Tool";

		public override Product WibuProduct => Product.GarviTorPublicToolsWallVoxelFinder;

		/// <summary>
		/// Being expression-bodied, this calls GetLatestSceneProductDescription anew on every read
		/// rather than caching the result.
		/// </summary>
		public override VelnonorLicensing.ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();
	}

}
