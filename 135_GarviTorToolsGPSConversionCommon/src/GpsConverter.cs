/*
 * Converts a GPS trajectory file to the standard output format in two stages. A reader chosen by
 * data type and height option parses the input into trajectory records, and a writer then saves
 * them to the output path. All settings are fixed at construction.
 */
using System;
using System.Collections.Generic;
using GarviTor.GPS;
using GarviTor.GPS.DataStructures;
using GarviTor.GPS.GPSFileReaders;
using GarviTor.GPS.GPSFileWriters;

namespace GarviTor.Tools.GPSConversion.Common
{
    public class GpsConverter
    {
        private readonly string m_GpsTrajectoryFileIn;
        private readonly string m_GpsTrajectoryFileOut;
        private readonly GpsDataType m_GpsDataType;
        private readonly bool m_UseEllipsoidalHeight;
        private readonly Action<string> m_ProgressUpdater;

        public GpsConverter(string gpsTrajectoryFileIn, string gpsTrajectoryFileOut, GpsDataType gpsDataType, bool useEllipsoidalHeight,
            Action<string> progressUpdater)
        {
            m_GpsTrajectoryFileIn = gpsTrajectoryFileIn;
            m_GpsTrajectoryFileOut = gpsTrajectoryFileOut;
            m_GpsDataType = gpsDataType;
            m_UseEllipsoidalHeight = useEllipsoidalHeight;
            m_ProgressUpdater = progressUpdater;
        }

        public bool Convert(out string errorMessage)
        {
            IGpsTrajectoryFileReader gpsTrajectoryReader = GpsTrajectoryReaderFactory.CreateGpsHandler(m_GpsDataType, m_UseEllipsoidalHeight);
            // If the read fails, the reader's error message is returned and no output file is
            // written.
            if (!gpsTrajectoryReader.ReadGpsData(m_GpsTrajectoryFileIn, m_ProgressUpdater, out IList<GpsTrajectoryLLAData> gpsData, out errorMessage))
                return false;

            // A null progress callback is skipped here, although the same callback is also passed
            // to the reader above.
            m_ProgressUpdater?.Invoke("Writing standard format GPS file...");
            GarviTorGPSTrajectoryWriter garviTorWriter = new GarviTorGPSTrajectoryWriter();
            if (!garviTorWriter.WriteStandardFormatFile(m_GpsTrajectoryFileOut, gpsData, out errorMessage))
                return false;

            return true;
        }
    }
}
