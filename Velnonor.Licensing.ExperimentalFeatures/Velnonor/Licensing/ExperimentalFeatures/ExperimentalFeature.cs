/*
 * Looks up an experimental switch by name each time it is asked, creating a new settings
 * repository for every call, so a changed setting counts from the next query.
 */
using System;
using Velnonor.Licensing.Persistence.Repositories;

namespace Velnonor.Licensing.ExperimentalFeatures
{
    public static class ExperimentalFeaturesNames
    {
        public const string LicenseManagerPage = "LicenseManagerPage";
    }

    public interface IExperimentalFeature
    {
        bool GetIsActive(string featureName);
    }

    /// <summary>
    /// A feature is active when the Licensing Manager's settings hold
    /// "ExperimentalFeature.&lt;name&gt;" = "true"; off otherwise.
    /// </summary>
    public class ExperimentalFeature : IExperimentalFeature
    {
        private readonly IRepositoryFactory _repositoryFactory;

        public ExperimentalFeature(IRepositoryFactory repositoryFactory)
        {
            _repositoryFactory = repositoryFactory;
        }

        public bool GetIsActive(string featureName)
        {
            var setting = _repositoryFactory.CreateSettingsRepository().Get("ExperimentalFeature." + featureName);
            // A missing setting, a null value, or text that is neither true nor false gives false;
            // for example "True" gives true and "yes" gives false.
            return bool.TryParse(setting?.Value, out var active) && active;
        }
    }
}
