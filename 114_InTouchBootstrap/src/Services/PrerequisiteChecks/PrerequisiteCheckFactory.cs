/*
 * Picks a prerequisite check from the prerequisite's registry validation type and gives each
 * registry-based check the shared registry adapter.
 */
using InTouch.Bootstrap.Services.Adapters;

namespace InTouch.Bootstrap.Services.PrerequisiteChecks
{
    public class PrerequisiteCheckFactory : IPrerequisiteCheckFactory
    {
        private readonly IRegistryAdapter _adapter;

        public PrerequisiteCheckFactory(IRegistryAdapter adapter)
        {
            _adapter = adapter;
        }

        public IPrerequisiteCheck CreatePrerequisiteCheck(Prerequisite prerequisite)
        {
            // An unknown or unset validation type falls to AlwaysRunCheck, whose IsInstalled
            // always returns false, so that prerequisite is treated as missing every time.
            return prerequisite.RegistryValidationType switch
            {
                RegistryValidationType.MinVersionValidationOnPath => new RegistryKeyHasMinVersionPrerequisiteCheck(_adapter, prerequisite),
                RegistryValidationType.PathExists => new RegistryKeyExistsPrerequisiteCheck(_adapter, prerequisite),
                _ => new AlwaysRunCheck()
            };
        }

        internal class AlwaysRunCheck : IPrerequisiteCheck
        {
            public bool IsInstalled()
            {
                return false;
            }
        }
    }
}
