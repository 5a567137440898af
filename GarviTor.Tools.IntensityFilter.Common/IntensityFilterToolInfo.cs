using GarviTor.Licensing.Utilities;
using static GarviTor.Licensing.Utilities.VelnonorLicensing;
using static GarviTor.Licensing.Utilities.WibuLicensing;

namespace GarviTor.Tools.IntensityFilter.Common
{
    /// <summary>
    ///     Class to provide the licensing links for the intensity filter. The filter runs only as a
    ///     stage of the data cleaning pipeline, so it is licensed with the data cleaning tool.
    /// </summary>
    public class IntensityFilterToolInfo : ApplicationLicenceInfo
    {
        #region Read-Only Properties

        /// <inheritdoc />
        public override string ApplicationTitle => "GarviTor Intensity Filter Tool";

        /// <inheritdoc />
        public override Product WibuProduct => Product.DataCleaningTool;

        /// <inheritdoc />
        public override ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();

        #endregion
    }
}
