/*
 * Loads a diagnostics log in which every line is parsed as its own YAML document describing one
 * message, and pulls sorted user-event timestamps out of it. ReadDataFile deserializes each line
 * into a DiagnosticsMessage and appends it to FileContents.Messages. YamlDotNet fills the raw list
 * properties, and their setters immediately rebuild typed views (Header, ScannerHeadboard,
 * KeyValuePairs), or set them to null when the list has the wrong shape. The
 * GetUserEventTimestamps overloads depend on FileContents having been filled first. They walk
 * messages, statuses and key/value pairs, keep the values whose key matches the identifying string
 * registered for the requested event type, and return them parsed as doubles in ascending order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using GarviTor.DataFiles.Files.Abstracts;
using GarviTor.Spatial.DataStructures;
using YamlDotNet.Serialization;
using static GarviTor.Spatial.DataStructures.DiagnosticsUserEvent;
using static GarviTor.Spatial.DataStructures.UserEvent;

namespace GarviTor.DataFiles.Files
{
    /// <inheritdoc />
    public class DiagnosticsFile : DataFile
    {
        /// <summary>
        /// Default name of the file in a session folder
        /// </summary>
        public static string DefaultName { get; } = "diagnostics.txt";

        /// <summary>
        /// Replaced with a fresh, empty container at the start of every read, so messages from an
        /// earlier read are never mixed with new ones.
        /// </summary>
        public DiagnosticsFileContents FileContents { get; private set; }

        public override string FileID => "diagnostics";

        /// <inheritdoc />
        public DiagnosticsFile(string filePath) : base(filePath)
        {
        }

        /// <summary>
        /// Reads the file line by line rather than as one YAML stream, so a message must fit on a
        /// single line. Any exception, whether from I/O or from YAML parsing, stops the read and
        /// returns its message. Messages parsed before the failure stay in FileContents.
        /// </summary>
        protected override bool ReadDataFile(out string errorMessage)
        {
            FileContents = new DiagnosticsFileContents();
            // CamelCase only affects members without an explicit alias; the aliased members below
            // opt out, so their keys must match "diag", "status", "sh" and "kv" exactly.
            var deserializer = new DeserializerBuilder().WithNamingConvention(YamlDotNet.Serialization.NamingConventions.CamelCaseNamingConvention.Instance).Build();

            try
            {
                using (var streamReader = new StreamReader(FilePath))
                {
                    while (!streamReader.EndOfStream)
                    {
                        // Each line becomes one message. The typed views are built as a side
                        // effect of the property setters that the deserializer calls.
                        var diagnosticsMessage = deserializer.Deserialize<DiagnosticsMessage>(streamReader.ReadLine());
                        FileContents.Messages.Add(diagnosticsMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }

            if(FileContents == null)
            {
                errorMessage = "No file contents were read";
                return false;
            }

            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Convenience overload that looks up the Static event type from the UserEvent table.
        /// </summary>
        public bool GetUserEventTimestamps(out List<double> userEventTimestamps, out string errorMessage)
        {
            return GetUserEventTimestamps(UserEvent.UserEventType.Static, out userEventTimestamps, out errorMessage);
        }

        /// <summary>
        /// Collects every value whose key equals the identifying string for the given UserEvent
        /// type. The search covers all statuses of all messages, so one message may contribute
        /// several timestamps. The method fails on the first value that is not a double, and the
        /// out list then holds the values gathered up to that point. For example, values "12.5" and
        /// "3.0" under the matching key come back as [3.0, 12.5].
        /// </summary>
        public bool GetUserEventTimestamps(UserEvent.UserEventType type, out List<double> userEventTimestamps, out string errorMessage)
        {
            userEventTimestamps = new List<double>();

            // Guards against reading timestamps before any file contents exist.
            if (FileContents == null || FileContents.Messages == null)
            {
                errorMessage = "No diagnostics file contents are available to extract user event timestamps from";
                return false;
            }

            // The key comes from a metadata table indexed by type, so a type with no entry in that
            // table makes the indexer throw rather than return false.
            var identifyingString = UserEvent.UserEventTypeMetadataPairs[type].DignosticsMessageIdentifyingString;

            foreach (var message in FileContents.Messages)
            {
                // Messages or statuses that failed to deserialize, or that have no status or kv
                // section, are skipped rather than treated as errors.
                if (message?.Statuses == null)
                {
                    continue;
                }

                foreach (var status in message.Statuses)
                {
                    // KeyValuePairs is null both when "kv" is absent and when it had an odd number
                    // of items, so both cases are skipped here.
                    if (status?.KeyValuePairs == null)
                    {
                        continue;
                    }

                    foreach (var keyValuePair in status.KeyValuePairs)
                    {
                        if (keyValuePair.Key == identifyingString)
                        {
                            // Uses the current culture's number format; a value such as "1.5" may
                            // not parse on a culture with a comma decimal separator.
                            if (!double.TryParse(keyValuePair.Value, out var timestamp))
                            {
                                errorMessage = "User event Unix time cannot be parsed as a double";
                                return false;
                            }

                            userEventTimestamps.Add(timestamp);
                        }
                    }
                }
            }

            // Sorting ascending makes the result independent of the order in which messages appear
            // in the file.
            userEventTimestamps.Sort();
            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Same traversal as the UserEvent overload, but the identifying string comes from the
        /// DiagnosticsUserEvent metadata table.
        /// </summary>
        public bool GetUserEventTimestamps(DiagnosticsUserEvent.UserEventType type, out List<double> userEventTimestamps, out string errorMessage)
        {
            userEventTimestamps = new List<double>();

            if (FileContents == null || FileContents.Messages == null)
            {
                errorMessage = "No diagnostics file contents are available to extract user event timestamps from";
                return false;
            }

            var identifyingString = DiagnosticsUserEvent.UserEventTypeMetadataPairs[type].DignosticsMessageIdentifyingString;

            foreach (var message in FileContents.Messages)
            {
                if (message?.Statuses == null)
                {
                    continue;
                }

                foreach (var status in message.Statuses)
                {
                    if (status?.KeyValuePairs == null)
                    {
                        continue;
                    }

                    foreach (var keyValuePair in status.KeyValuePairs)
                    {
                        if (keyValuePair.Key == identifyingString)
                        {
                            if (!double.TryParse(keyValuePair.Value, out var timestamp))
                            {
                                errorMessage = "User event Unix time cannot be parsed as a double";
                                return false;
                            }

                            userEventTimestamps.Add(timestamp);
                        }
                    }
                }
            }

            userEventTimestamps.Sort();
            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Holds the messages in file order; the list starts empty and is never null after
        /// construction.
        /// </summary>
        public class DiagnosticsFileContents
        {
            public List<DiagnosticsMessage> Messages { get; private set; }

            public DiagnosticsFileContents()
            {
                Messages = new List<DiagnosticsMessage>();
            }            
        }

        /// <summary>
        /// One deserialized line. The "diag" header list and the "status" list arrive raw from
        /// YAML.
        /// </summary>
        public class DiagnosticsMessage
        {
            private List<string> m_HeaderList;
            
            /// <summary>
            /// [timestamp, sequenceIndex, frameId]
            /// </summary>
            [YamlMember(Alias = "diag", ApplyNamingConventions = false)]
            public List<string> HeaderList
            {
                get => m_HeaderList;
                // Re-derives Header on every assignment, so Header always reflects the current
                // list.
                set
                {
                    m_HeaderList = value;

                    // Count on a null list gives null, which is not equal to 3, so the indexing
                    // after it is skipped by short-circuit evaluation. Only the first two items
                    // are checked: the third is kept as text.
                    if(m_HeaderList?.Count != 3 || !double.TryParse(m_HeaderList[0], out _) || !int.TryParse(m_HeaderList[1], out _))
                    {
                        Header = null;
                    }
                    else
                    {
                        // For example, ["1616.5", "42", "base"] gives a header with timestamp
                        // 1616.5, sequence index 42 and frame ID "base".
                        Header = new DiagnosticsHeader(double.Parse(m_HeaderList[0]), int.Parse(m_HeaderList[1]), m_HeaderList[2]);
                    }
                }
            }

            /// <summary>
            /// Null whenever the header list is missing, does not have exactly three items, or has
            /// an unparsable timestamp or sequence index.
            /// </summary>
            public DiagnosticsHeader Header { get; private set; }

            [YamlMember(Alias = "status", ApplyNamingConventions = false)]
            public List<DiagnosticsStatus> Statuses { get; private set; }
        }

        public class DiagnosticsHeader
        {
            public double Timestamp { get; private set; }
            public int SequenceIndex { get; private set; }
            public string FrameID { get; private set; }

            public DiagnosticsHeader(double timestamp, int sequenceIndex, string frameID)
            {
                Timestamp = timestamp;
                SequenceIndex = sequenceIndex;
                FrameID = frameID;
            }
        }

        /// <summary>
        /// One status entry of a message. It has an optional "sh" list describing a scanner and an
        /// optional flat "kv" list of alternating keys and values.
        /// </summary>
        public class DiagnosticsStatus
        {
            private List<string> m_ScannerHeadboardList;

            private List<string> m_KeyValuePairsList;
            
            // zero-many status messages for each source: maxmimum of one scanner/device per message. If there is no scanner associated with this message this element will not be added
            [YamlMember(Alias = "sh", ApplyNamingConventions = false)]
            public List<string> ScannerHeadboardList
            {
                get => m_ScannerHeadboardList;
                // Same pattern as HeaderList: assigning the raw list rebuilds ScannerHeadboard.
                set
                {
                    m_ScannerHeadboardList = value;

                    // The list needs exactly four items with an integer first item (the level).
                    // The name, message and hardware ID are taken as-is.
                    if (m_ScannerHeadboardList?.Count != 4 || !int.TryParse(m_ScannerHeadboardList[0], out _))
                    {
                        ScannerHeadboard = null;
                    }
                    else
                    {
                        ScannerHeadboard = new DiagnosticsScannerHeadboard(int.Parse(m_ScannerHeadboardList[0]), m_ScannerHeadboardList[1], m_ScannerHeadboardList[2], m_ScannerHeadboardList[3]);
                    }
                }
            }

            /// <summary>
            /// Null when the "sh" element is absent or malformed.
            /// </summary>
            public DiagnosticsScannerHeadboard ScannerHeadboard { get; private set; }

            [YamlMember(Alias = "kv", ApplyNamingConventions = false)]
            public List<string> KeyValuePairsList
            {
                get => m_KeyValuePairsList;
                // Pairs up consecutive items. For example, ["a", "1", "b", "2"] becomes (a, 1) and
                // (b, 2), while a three-item list gives null.
                set
                {
                    m_KeyValuePairsList = value;

                    // A null list yields a null count, and null != 0 is true, so a missing "kv"
                    // element also leaves KeyValuePairs null. An empty list gives an empty pair
                    // list.
                    if (m_KeyValuePairsList?.Count % 2 != 0)
                    {
                        KeyValuePairs = null;
                    }
                    else
                    {
                        KeyValuePairs = new List<KeyValuePair<string, string>>();

                        for (int i = 0; i < m_KeyValuePairsList.Count; i += 2)
                        {
                            KeyValuePairs.Add(new KeyValuePair<string, string>(m_KeyValuePairsList[i], m_KeyValuePairsList[i + 1]));
                        }
                    }
                }
            }

            /// <summary>
            /// Keys may repeat, because this is a list rather than a dictionary, and every matching
            /// pair is used by GetUserEventTimestamps.
            /// </summary>
            public List<KeyValuePair<string, string>> KeyValuePairs { get; private set; }
        }

        /// <summary>
        /// Typed form of the four-item "sh" list, built only by the ScannerHeadboardList setter.
        /// </summary>
        public class DiagnosticsScannerHeadboard
        {
            /// <summary>
            /// The level value is one of OK (0), WARN (1), ERROR (2), STALE (3)
            /// </summary>
            public int Level { get; private set; }

            /// <summary>
            /// The scanner's name
            /// </summary>
            public string Name { get; private set; }
            
            /// <summary>
            /// The message describes what is currently happening
            /// </summary>
            public string Message { get; private set; }

            
            /// <summary>
            /// The hardware is the serial number of the scanner
            /// </summary>
            public string HardwareID { get; private set; }

            public DiagnosticsScannerHeadboard(int level, string name, string message, string hardwareID)
            {
                Level = level;
                Name = name;
                Message = message;
                HardwareID = hardwareID;
            }
        }
    }
}
