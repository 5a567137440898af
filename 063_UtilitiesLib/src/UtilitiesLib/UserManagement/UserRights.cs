/*
 * User management permissions, from account edits to three tiers of system settings.
 */
namespace UtilitiesLib.UserManagement
{
    public enum UserRights
    {
        Add,
        Remove,
        Edit,
        EditPassword,
        BasicSystemSettings,
        AdvancedSystemSettings,
        MasterSystemSettings
    };
}
