/*
 * User levels with display descriptions. Only Supervisor and Support carry an APIDescription, and
 * Invalid, as value zero, is the default.
 */
using UtilitiesLib.Attributes.API;
using System.ComponentModel;

namespace UtilitiesLib.Authentication
{
    public enum UserLevels
    {
        [Description("Invalid")]
        Invalid,
        [Description("Basic")]
        Basic,
        [Description("Supervisor")]
        [APIDescription("pit_supervisor")]
        Supervisor,
        [Description("Support")]
        [APIDescription("pit_support")]
        Support
    }
}
