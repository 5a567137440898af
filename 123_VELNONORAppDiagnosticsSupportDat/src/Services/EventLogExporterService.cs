/*
 * Exports entries of one named Windows event log from a given time onward, in one of two forms.
 * One is a JSON file built from the classic EventLog API through EventEntrySerializer; the other
 * is an .evtx export made by an event log session with an XPath time filter. Both methods report
 * success as a boolean and swallow failures instead of throwing.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.ComponentModel;

namespace VELNONOR.AppDiagnostics.SupportData.Files.Services
{
    /// <summary>
    /// Event Log Exporter Service
    /// </summary>
    /// <seealso cref="IEventLogExporterService" />
    public class EventLogExporterService : IEventLogExporterService
    {
        private const int EventLogNotFoundErrorCode = 15007;

        /// <inheritdoc />
        public bool GenerateEventLogFile(string logCategory, DateTime logTime, string logFilePath)
        {
            try
            {
                using (var eventLog = new EventLog(logCategory))
                {
                    // Entries are compared in UTC, so logTime is treated as a UTC instant. An
                    // entry generated exactly at logTime is kept, and when nothing matches the
                    // file holds "[]".
                    var json = EventEntrySerializer.EntriesAsJsonArrayString(eventLog.Entries.Cast<EventLogEntry>()
                        .Where(logEntry => DateTime.Compare(logEntry.TimeGenerated.ToUniversalTime(), logTime) >= 0)
                        .Select(ConvertEventLogEntryToString));
                    File.WriteAllText(logFilePath, json, Encoding.UTF8);
                }
                return true;
            }
            catch
            {
                // Any exception from opening the log, reading entries or writing the file ends in
                // false.
                return false;
            }
        }

        /// <inheritdoc />
        public bool GenerateEvtxEventLogFile(string logCategory, DateTime logTime, string logFilePath)
        {
            try
            {
                // Get logs in Time Range.
                var startTime = logTime.ToString("yyyy-MM-dd");
                var startHour = logTime.ToString("HH:mm:ss");

                // The query runs from logTime up to the current UTC time; the end gets .999Z so
                // the whole current second is included.
                var localEndTime = DateTime.UtcNow;
                var endTime = localEndTime.ToString("yyyy-MM-dd");
                var endHour = localEndTime.ToString("HH:mm:ss");

                // The log name is inserted into the query XML as is. The comparison operators are
                // entity-escaped as &gt;= and &lt;= so the XPath stays valid inside the XML.
                string xp = "<QueryList> \r\n" +
                    "    <Query Id=\"0\" Path=\"" + logCategory + "\">\r\n" +
                    "        <Select Path=\"" + logCategory + "\">\r\n" +
                    "            *[System[TimeCreated[@SystemTime&gt;='" + startTime + "T" + startHour + ".000Z' and @SystemTime&lt;='" + endTime + "T" + endHour + ".999Z']]]\r\n" +
                    "        </Select>\r\n" +
                    "    </Query>\r\n" +
                    "</QueryList>";

                // Logs in Time Range.              
                using (EventLogSession session = new EventLogSession())
                    session.ExportLogAndMessages(logCategory, PathType.LogName, xp, logFilePath, false, null);
                // Reaching this line means the export call finished; its false argument makes
                // ExportLogAndMessages fail on query errors instead of tolerating them.
                return true;
            }
            catch (EventLogException e)
            {
                // An exception whose message matches the channel-not-found error counts as success, so a log that
                // does not exist still returns true without producing a file.
                Console.WriteLine(e.ToString());
                var errorMessage = new Win32Exception(EventLogNotFoundErrorCode).Message;
                return errorMessage.Equals(e.Message);
            }
            catch
            {
                return false;
            }
        }
        internal string ConvertEventLogEntryToString(EventLogEntry entry)
        {
            return EventEntrySerializer.ConvertEntryLogEventToJsonString(entry);
        }
    }
}
