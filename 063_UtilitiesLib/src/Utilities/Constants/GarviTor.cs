/*
 * Holds a single fixed name string, returned by Name.
 */
namespace Utilities.Constants
{
    public static class GarviTor
    {
        public static string Name
        {
            get { return "GarviTor"; }
        }
    }
}
