/*
 * Holds a fixed four-byte identity array, shared through one static field.
 */
namespace GarviTor.Licensing.IdentityData
{
    public static class TestIdentityClientSecureLite
    {
        /// <summary>
        /// Readonly fixes only the array reference, so callers can still change its bytes.
        /// </summary>
        public static readonly byte[] IdentityData = new byte[] { 0x00, 0x00, 0x00, 0x00 };
    }
}
