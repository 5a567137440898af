namespace GarviTor.GPS.GPSFileReaders
{
    public static class GpsTrajectoryReaderFactory
    {
        public static IGpsTrajectoryFileReader CreateGpsHandler(GpsDataType gpsType, bool useEllipsoidalHeight = false)
        {
            // Returns null for any value with no case here, so callers must check the result.
            switch (gpsType)
            {
                case GpsDataType.TrimbleCatalyst:
                    return new CatalystGpsTrajectoryHandler();
                // For GGA with GST, specify true or false depending on whether you want it to fail if GST isn't present in output.
                case GpsDataType.NMEA_GGA_GST:
                    return new NmeaGpsTrajectoryReader(true, useEllipsoidalHeight);
                // For GGA and no GST, specify true or false depending on if you want to convert ortho to ellipsoidal height.
                case GpsDataType.NMEA_GGA_Only:
                    return new NmeaGpsTrajectoryReader(false, useEllipsoidalHeight);
                case GpsDataType.Topcon:
                    return new TopconGPSTrajectoryReader();
                case GpsDataType.Stonex:
                    return new StonexGPSTrajectoryReader();
                default:
                    return null;
            }
        }
    }
}
