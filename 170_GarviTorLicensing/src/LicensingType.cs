namespace GarviTor.Licensing
{
    public static class LicensingType
    {
        /// <summary>
        /// Where an application is licensed: a Hub server (Universal firm code) or a client
        /// application (GarviTor firm code).
        /// </summary>
        public enum ServerTypes
        {
            Hub,
            Client
        }
    }
}
