/*
 * Immutable log entries and their text form. Log stores a timestamp, user, message, source and
 * type, and Prepare turns them into one comma-separated line with the date in round-trip format.
 * Log<T> adds an attached object and appends its ToString, or nothing after the comma when the
 * object is null. Every constructor chains down to the five-argument one, filling in "N/A" for a
 * missing user and the local DateTime.Now for a missing timestamp.
 */
using System;

namespace UtilitiesLib.Logs
{
    public class Log<T>: Log
    {
        public Log(DateTime timespamp, string message, string source, ApplicationLogType type, T loggedObject)
            : base(timespamp, message, source, type)
        {
            this.LoggedObject = loggedObject;
        }

        public Log(string message, string source, ApplicationLogType type, T loggedObject) 
            : base(message, source, type)
        {
            this.LoggedObject = loggedObject;
        }

        public T LoggedObject { get; private set; }

        public override string Prepare()
        {
            // Logger queues the entry as given, so this text, with the logged object, reaches the
            // file.
            return base.Prepare() + ", " + LoggedObject?.ToString();
        }
    }

    public class Log
    {
        public DateTime LogDate { get; private set; }
        public string User { get; private set; }
        public string LogMessage { get; private set; }
        public string Source { get; private set; }
        public ApplicationLogType LogType { get; private set; }

        public Log(DateTime timestamp, string message, string source, ApplicationLogType type)
            : this(timestamp, "N/A", message, source, type)
        { }

        public Log(DateTime timestamp, string user, string message, string source, ApplicationLogType type)
        {
            LogDate = timestamp;
            User = user;
            LogMessage = message;
            this.Source = source;
            LogType = type;
        }

        public Log(string message, string source, ApplicationLogType type)
            : this(DateTime.Now, message, source, type)
        { }

        public Log(string user, string message, string source, ApplicationLogType type)
            : this(DateTime.Now, user, message, source, type)
        { }

        /// <summary>
        /// Copies only the base fields, so copying a Log&lt;T&gt; gives a plain Log without its
        /// object.
        /// </summary>
        public Log(Log other)
            : this(other.LogDate, other.User, other.LogMessage, other.Source, other.LogType)
        { }

        public virtual string Prepare()
        {
            // Field order here differs from constructor order: date, user, source, type, then
            // message, followed by a trailing space.
            return string.Format("{0:o}, {1}, {2}, {3}, {4} ", LogDate, this.User, Source, LogType, LogMessage);
        }
    }
}
