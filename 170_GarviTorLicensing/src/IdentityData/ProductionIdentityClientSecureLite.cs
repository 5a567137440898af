/*
 * Exposes one fixed four-byte array as shared static data.
 */
namespace GarviTor.Licensing.IdentityData
{
    public static class ProductionIdentityClientSecureLite
    {
        /// <summary>
        /// Readonly stops reassignment only; callers share and can modify elements.
        /// </summary>
        public static readonly byte[] IdentityData = new byte[] { 0x00, 0x00, 0x00, 0x00 };
    }
}
