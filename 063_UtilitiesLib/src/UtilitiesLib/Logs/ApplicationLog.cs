/*
 * Plain settable record of one application log entry: index, text, user, type, date and address,
 * built through the empty constructor.
 */
using System;
using UtilitiesLib.DatabaseManager;

namespace UtilitiesLib.Logs
{
    public class ApplicationLog
    {
        public int LogIndex { get; set; }
        public string TextInformation { get; set; }
        public string User { get; set; }
        public ApplicationLogType LogType { get; set; }
        public DateTime LogDate { get; set; }
        public string Address { get; set; }

        public ApplicationLog() { }
    }
}
