namespace GarviTor.Licensing.Utilities
{
    /// <summary>
    /// Describes the Velnonor product an application is sold with.
    /// </summary>
    public class VelnonorLicensing
    {
        /// <summary>
        /// A Velnonor product by name and version.
        /// </summary>
        public class ProductDescription
        {
            public ProductDescription(string productName, string version)
            {
                ProductName = productName;
                Version = version;
            }

            public string ProductName { get; }

            public string Version { get; }
        }

        public static class VelnonorLicenceDescriptions
        {
            /// <summary>
            /// The latest release of the Scene product.
            /// </summary>
            public static ProductDescription GetLatestSceneProductDescription()
            {
                return new ProductDescription("Scene", AppLicensingProperties.ReleaseDate);
            }
        }

        public static ProductDescription GetLatestSceneProductDescription()
        {
            return VelnonorLicenceDescriptions.GetLatestSceneProductDescription();
        }
    }
}
