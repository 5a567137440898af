namespace GarviTor.Licensing.IdentityData
{
    /// <summary>
    /// Shared by all callers; readonly fixes the reference, not the bytes.
    /// </summary>
    public static class TestIdentityClient
    {
        // Placeholder: supply the identity data issued for the licensing runtime.
        public static readonly byte[] IdentityData = new byte[] { 0x00, 0x00, 0x00, 0x00 };
    }
}
