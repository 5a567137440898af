/*
 * Maps each LaserEcho value to a readable display name.
 */
namespace PointsLib
{
    public static class LaserEchoData
    {
        public static string GetLaserEchoName(LaserEcho echo)
        {
            switch (echo)
            {
                case LaserEcho.SINGLE_ECHO:
                    return "Single Echo";
                case LaserEcho.FIRST_ECHO:
                    return "First Echo";
                case LaserEcho.INTERIOR_ECHO:
                    return "Interior Echo";
                case LaserEcho.LAST_ECHO:
                    return "Last Echo";
                // An enum variable can hold any integer, such as a cast from 7, so values outside
                // the four members land here and return the empty default instead of throwing.
                default:
                    return "";
            }
        }
    }
}
