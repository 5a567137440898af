/*
 * Keeps a JSON log of eight-axis compensations for each external axis serial number, one file per
 * serial in a fixed folder. Every method first builds and checks the file path through GetLogPath.
 * The getters create a file holding an empty JSON list when none exists and then read it. The
 * setters overwrite the whole file and report write errors as false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace GarroDex.Server
{
    public class EightAxisCompensationLog : IEightAxisCompensationLog
    {
        /// <summary>
        /// Builds the full path from the folder and the serial, e.g. "AX1" gives "AX1 Turner
        /// Log.json" in that folder. Any serial that resolves outside the folder, such as one with
        /// "..\" segments, is rejected with ArgumentException. The comparison ignores case, as
        /// Windows paths do.
        /// </summary>
        private static string GetLogPath(string externalAxisSerialNumber)
        {
            string logFolder = Path.GetFullPath("C:\\ProgramData\\VELNONOR\\GarroDexUsb\\");
            string logPath = Path.GetFullPath(logFolder + externalAxisSerialNumber + " Turner Log.json");

            if (!logPath.StartsWith(logFolder, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The serial number does not name a log file in the log folder.", nameof(externalAxisSerialNumber));
            }

            return logPath;
        }

        public List<EightAxisCompensation> GetLog(string externalAxisSerialNumber)
        {
            string logPath = GetLogPath(externalAxisSerialNumber);

            // A missing file is created first, holding an empty JSON array, so a new serial
            // returns an empty list rather than failing.
            if (!File.Exists(logPath))
            {
                List<EightAxisCompensation> log = new List<EightAxisCompensation>();
                string json = JsonConvert.SerializeObject(log);
                File.WriteAllText(logPath, json);
            }

            string logFileContents = File.ReadAllText(logPath);

            return JsonConvert.DeserializeObject<List<EightAxisCompensation>>(logFileContents);
        }

        public string GetLogString(string externalAxisSerialNumber)
        {
            string logPath = GetLogPath(externalAxisSerialNumber);

            if (!File.Exists(logPath))
            {
                List<EightAxisCompensation> log = new List<EightAxisCompensation>();
                string json = JsonConvert.SerializeObject(log);
                File.WriteAllText(logPath, json);
            }

            return File.ReadAllText(logPath);
        }

        /// <summary>
        /// Replaces the file with the serialized list. The path check runs before the try block, so
        /// a bad serial still throws instead of returning false.
        /// </summary>
        public bool SetLog(string externalAxisSerialNumber, List<EightAxisCompensation> compensationList)
        {
            string logPath = GetLogPath(externalAxisSerialNumber);

            string json = JsonConvert.SerializeObject(compensationList);

            try
            {
               
                File.WriteAllText(logPath, json);
               
            }

            catch (Exception e)
            {
                return false;
            }

            return true;
        }
        public bool SetLogString(string externalAxisSerialNumber, string compensationList)
        {
            string logPath = GetLogPath(externalAxisSerialNumber);

            try
            {
                // The string is stored without being parsed, and GetLog later deserializes
                // whatever text was stored.
                File.WriteAllText(logPath, compensationList);

            }

            catch (Exception e)
            {
                return false;
            }

            return true;
        }
    }
}
