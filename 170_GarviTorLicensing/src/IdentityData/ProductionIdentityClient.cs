/*
 * Holds one static readonly byte array that any caller can read.
 */
namespace GarviTor.Licensing.IdentityData
{
    public static class ProductionIdentityClient
    {
        public static readonly byte[] IdentityData = new byte[] { /* IDENTITY_DATA_PLACEHOLDER */ };
    }
}
