/*
 * Holds one static readonly byte array, created once when the class initializes.
 */
namespace GarviTor.Licensing.IdentityData
{
    public static class TestIdentityClientSecure
    { 
        public static readonly byte[] IdentityData = new byte[]
        {
            // IDENTITY_DATA_PLACEHOLDER
        };
    }
}
