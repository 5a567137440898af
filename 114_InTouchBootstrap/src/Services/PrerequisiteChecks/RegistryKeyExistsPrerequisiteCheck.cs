/*
 * Reports a prerequisite as installed when its configured registry path exists, leaving the lookup
 * to the registry adapter. The key's value is never read.
 */
using InTouch.Bootstrap.Services.Adapters;

namespace InTouch.Bootstrap.Services.PrerequisiteChecks
{
    internal class RegistryKeyExistsPrerequisiteCheck : IPrerequisiteCheck
    {
        private readonly IRegistryAdapter _adapter;
        private readonly Prerequisite _prerequisiteToCheck;

        public RegistryKeyExistsPrerequisiteCheck(IRegistryAdapter adapter, Prerequisite prerequisiteToCheck)
        {
            _adapter = adapter;
            _prerequisiteToCheck = prerequisiteToCheck;
        }

        public bool IsInstalled()
        {
            return _adapter.KeyExists(_prerequisiteToCheck.RegistryPath);
        }
    }
}
