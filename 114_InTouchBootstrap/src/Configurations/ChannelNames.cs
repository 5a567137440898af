/*
 * Release channel names as plain strings. LatestWorking contains a space, so compare it exactly.
 */
namespace InTouch.Bootstrap.Configurations
{
    internal static class ChannelNames
    {
        public const string Stable = "Stable";
        public const string EAP = "EAP";
        public const string Sprint = "Sprint";
        public const string Nightly = "Nightly";
        public const string LatestWorking = "Latest Working";
    }
}
