using Velnonor.Licensing.Models;

namespace Velnonor.Licensing.Core.SavedLogin
{
    /// <summary>
    /// What an application asked to log in with: all of some features, or any of some products.
    /// </summary>
    public class LoginQuery
    {
        public IEnumerable<LicenseFeature> LoginAllFeaturesQuery { get; set; }

        public IEnumerable<LicenseProduct> LoginAnyProductQuery { get; set; }
    }
}
