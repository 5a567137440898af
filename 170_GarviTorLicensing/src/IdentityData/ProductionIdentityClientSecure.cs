/*
 * Exposes one four-byte array, shared by every caller, through a static class.
 */
namespace GarviTor.Licensing.IdentityData
{
    public static class ProductionIdentityClientSecure
    {
        public readonly static byte[] IdentityData = new byte[] { 0x00, 0x00, 0x00, 0x00 };
    }
}
