using System;
using System.Globalization;
using System.IO;
using System.Linq;
using GarviTor.Spatial;

namespace GarviTor.DotSpatial.Utilities.NMEAUtilites
{
    /// <summary>
    /// Reads the GGA (position fix) and GST (position error statistics) sentences of an NMEA 0183 log.
    /// Times are seconds of the UTC day, as the sentences carry them, so a GGA and a GST of the same
    /// epoch have equal timestamps.
    /// </summary>
    public static class NmeaSentenceExtensions
    {
        private const string s_GgaId = "GGA";
        private const string s_GstId = "GST";

        /// <summary>True if the line is a GGA sentence from any talker ($GPGGA, $GNGGA...).</summary>
        public static bool HasGgaId(this string sentence)
        {
            return HasSentenceId(sentence, s_GgaId);
        }

        /// <summary>True if the line is a GST sentence from any talker ($GPGST, $GNGST...).</summary>
        public static bool HasGstId(this string sentence)
        {
            return HasSentenceId(sentence, s_GstId);
        }

        /// <summary>True if the file holds at least one GGA sentence.</summary>
        public static bool HasGgaData(this string filePath)
        {
            return File.ReadLines(filePath).Any(x => x.HasGgaId());
        }

        /// <summary>True if the file holds at least one GST sentence.</summary>
        public static bool HasGstData(this string filePath)
        {
            return File.ReadLines(filePath).Any(x => x.HasGstId());
        }

        /// <summary>
        /// Position (decimal degrees, metres) and time of a GGA sentence, with its HDOP; null when the
        /// sentence has no fix or cannot be parsed.
        /// </summary>
        /// <param name="useEllipsoidalHeight">If true the altitude is the orthometric height plus the geoid separation.</param>
        public static Tuple<TimedGeoLLADataPoint, double> PositionAndHdopFromGgaSentence(this string sentence, bool useEllipsoidalHeight)
        {
            string[] fields = SentenceFields(sentence);
            if (fields == null || fields.Length < 12)
                return null;
            if (!TryParseTime(fields[1], out double time)
                || !TryParseCoordinate(fields[2], fields[3], 2, out double latitude)
                || !TryParseCoordinate(fields[4], fields[5], 3, out double longitude)
                || !TryParseNumber(fields[6], out double quality) || quality <= 0
                || !TryParseNumber(fields[8], out double hdop)
                || !TryParseNumber(fields[9], out double altitude))
                return null;
            if (useEllipsoidalHeight)
            {
                if (!TryParseNumber(fields[11], out double geoidSeparation))
                    return null;
                altitude += geoidSeparation;
            }
            TimedGeoLLADataPoint point = new TimedGeoLLADataPoint { Timestamp = time, LLA = new GeoLLADataPoint(latitude, longitude, altitude) };
            return new Tuple<TimedGeoLLADataPoint, double>(point, hdop);
        }

        /// <summary>
        /// The latitude, longitude and altitude standard deviations (metres) of a GST sentence, with its
        /// time; null when the sentence cannot be parsed.
        /// </summary>
        public static TimedGeoLLADataPoint StandardDeviationsFromGstSentence(this string sentence)
        {
            string[] fields = SentenceFields(sentence);
            if (fields == null || fields.Length < 9)
                return null;
            if (!TryParseTime(fields[1], out double time)
                || !TryParseNumber(fields[6], out double latitudeDeviation)
                || !TryParseNumber(fields[7], out double longitudeDeviation)
                || !TryParseNumber(fields[8], out double altitudeDeviation))
                return null;
            return new TimedGeoLLADataPoint { Timestamp = time, LLA = new GeoLLADataPoint(latitudeDeviation, longitudeDeviation, altitudeDeviation) };
        }

        private static bool HasSentenceId(string sentence, string id)
        {
            return sentence != null && sentence.Length >= 6 && sentence[0] == '$' && string.CompareOrdinal(sentence, 3, id, 0, 3) == 0;
        }

        // The comma separated fields of a sentence without its checksum.
        private static string[] SentenceFields(string sentence)
        {
            if (string.IsNullOrEmpty(sentence))
                return null;
            int checksumStart = sentence.IndexOf('*');
            string body = checksumStart >= 0 ? sentence.Substring(0, checksumStart) : sentence;
            return body.Trim().Split(',');
        }

        // hhmmss.ss to seconds of the day.
        private static bool TryParseTime(string field, out double seconds)
        {
            seconds = 0;
            if (field.Length < 6 || !TryParseNumber(field.Substring(0, 2), out double hours)
                || !TryParseNumber(field.Substring(2, 2), out double minutes) || !TryParseNumber(field.Substring(4), out double secs))
                return false;
            seconds = hours * 3600 + minutes * 60 + secs;
            return true;
        }

        // (d)ddmm.mmmm with its hemisphere letter to signed decimal degrees.
        private static bool TryParseCoordinate(string field, string hemisphere, int degreeDigits, out double degrees)
        {
            degrees = 0;
            if (field.Length <= degreeDigits || !TryParseNumber(field.Substring(0, degreeDigits), out double wholeDegrees)
                || !TryParseNumber(field.Substring(degreeDigits), out double minutes))
                return false;
            degrees = wholeDegrees + minutes / 60.0;
            if (hemisphere == "S" || hemisphere == "W")
                degrees = -degrees;
            else if (hemisphere != "N" && hemisphere != "E")
                return false;
            return true;
        }

        private static bool TryParseNumber(string field, out double value)
        {
            return double.TryParse(field, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
