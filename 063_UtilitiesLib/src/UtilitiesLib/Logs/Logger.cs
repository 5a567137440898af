using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UtilitiesLib.Extensions;

namespace UtilitiesLib.Logs
{
    /// <summary>
    /// This static logger is thread safe however it uses a system thread so it should only be used for
    /// non performance intensive parts of the software.
    /// </summary>
    public sealed class Logger
    {
        private const string s_LogStartedLine = "--------------------------Log Started---------------------------------";

        private const string s_DefaultLogFileName = "Log";
        /// <summary>
        /// The file name carries the date, so a new file starts each day.
        /// </summary>
        private static readonly string s_LogFileFormat = $"{{0}}{{1:yyyy_MM_dd}}{Utilities.Constants.FileExtensions.TXT}";

        public static Logger Instance { get { return s_LoggerInstance.Value; } }
        /// <summary>
        /// Lazy, so CurrentUser, LogFileName and LogProgramFolderName must be set before the first
        /// log call; later changes to the folder have no effect.
        /// </summary>
        private static readonly Lazy<Logger> s_LoggerInstance = new Lazy<Logger>(BuildLogger);

        public static string CurrentUser { get; set; }
        public static string LogFileName { get; set; }
        public static string LogProgramFolderName { get; set; }

        private FileInfo m_File;

        /// <summary>
        /// Starts signalled, so the writer thread runs one pass immediately.
        /// </summary>
        private AutoResetEvent m_ThreadStop = new AutoResetEvent(true);

        /// <summary>
        /// A queue of logs that has not been written to the file and file message queue.
        /// </summary>
        private readonly Queue<Log> m_Logs = new Queue<Log>();

        /// <summary>
        /// A gate to the logs.
        /// </summary>
        private object m_LogsLock = new object();

        private readonly Thread m_LoggingThread;
        private Action<Log> m_AdditionalAction;

        /// <summary>
        /// Creates the logger.
        /// </summary>
        /// <param name="filename">The filename.</param>
        private Logger(FileInfo filename)
        {
            // The filename argument is not used; the file comes from GetFileName.
            InitializeFile();

            //Set up the thread to write the logs to the file
            m_LoggingThread = new Thread(HandleLogs);
            // Background, so a pending queue does not keep the process alive and may be lost at
            // exit.
            m_LoggingThread.IsBackground = true;
            m_LoggingThread.Start();
        }

        /// <summary>
        /// Logs the message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="user">The user.</param>
        /// <param name="source">The source.</param>
        /// <param name="type"> </param>
        public static void Log(string message, string user, string source, ApplicationLogType type)
        {
            Instance.Log(new Log(DateTime.Now, user, message, source, type));
        }

        /// <summary>
        /// Logs the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public static void Log(string message, string source)
        {
            Instance.Log(new Log(DateTime.Now, Logger.CurrentUser, message, source, ApplicationLogType.Information));
        }

        public static void Log(string message, string source, ApplicationLogType type)
        {
            Instance.Log(new Log(DateTime.Now, Logger.CurrentUser, message, source, type));
        }

        public static void Log(string message, string source, ApplicationLogType type, Exception ex)
        {
            Instance.Log(new Log<Exception>(message, source, type, ex));
            // The exception is also written to its own file, in addition to the log line.
            ExceptionLogger.ReportAndLogException(ex, true);
        }

        public static void LogPropertyValue(object value, string source, [CallerMemberName] string propertyName = "")
        {
            Log($"{propertyName} set to {value}.", source, ApplicationLogType.Information);
        }

        public static void LogApplicationVersion(string source)
        {
            // Entry assembly can be null when hosted from unmanaged code, which throws here.
            var version = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion;
            Log("Version: " + version, source, ApplicationLogType.Information);
        }

        private static Logger BuildLogger()
        {
            if (string.IsNullOrEmpty(LogFileName))
            {
                LogFileName = s_DefaultLogFileName;
            }

            //Update the program folder name if set.
            if (!string.IsNullOrEmpty(LogProgramFolderName))
            {
                // Must be applied before LoggingPath is first read, because that path is cached.
                LogPathHelper.ProgramFolderOverride = LogProgramFolderName;
            }

            return new Logger(new FileInfo(Path.Combine(LogPathHelper.LoggingPath.FullName, 
                string.Format(s_LogFileFormat, LogFileName, DateTime.Now))));
        }

        /// <summary>
        /// Handles the logs.
        /// This method is called on its own thread.
        /// </summary>
        private void HandleLogs()
        {
            while (true)
            {
                // Waits for a Set from Log; one signal drains everything queued so far.
                m_ThreadStop.WaitOne();

                //Pull and write the logs until none left
                lock (m_LogsLock)
                {
                    try
                    {
                        // The lock is held while writing, so callers block during file IO.
                        using (TextWriter writer = m_File.AppendText())
                        {
                            foreach (var log in m_Logs)
                            {
                                writer.WriteLine(log.Prepare());
                            }
                            m_Logs.Clear();
                        }
                    }
                    catch (Exception exception)
                    {
                        // A failed write queues an error entry and leaves the old entries queued
                        // for the next signal; retries happen only when more logs arrive.
                        m_Logs.Enqueue(new Log<Exception>("Application Log could not be written " + exception.Message,
                            "Logger", ApplicationLogType.Error, exception));
                    }
                }
            }
        }

        /// <summary>
        /// Allows one additional action to be added to the logger. The additional
        /// action is called EVERY time a log is done. 
        /// If null it will not be called again.
        /// </summary>
        /// <param name="action"></param>
        public void SetAdditionalActionOnLog(Action<Log> action)
        {
            m_AdditionalAction = action;
        }

        /// <summary>
        /// Logs the specified log message.
        /// </summary>
        /// <param name="log">The log message.</param>
        private void Log(Log log)
        {
            // Runs on the caller's thread outside the lock; a throwing action stops the log being
            // queued.
            m_AdditionalAction?.Invoke(log);

            lock (m_LogsLock)
            {
                // Checked for every log so the file rolls over when the date in its name changes.
                InitializeFile();
                // Stores the log as given, so typed entries keep their own fields.
                m_Logs.Enqueue(log);
                m_ThreadStop.Set();
            }
        }

        private void InitializeFile()
        {
            var fileInfo = GetFileName();

            // Compares names only; the same name means the file was already started.
            if (m_File != null && m_File.Name.Equals(fileInfo.Name))
            {
                return;
            }
            m_File = fileInfo;
            if (!m_File.Directory.Exists)
            {
                m_File.Create();
            }
            // Each new file, or first use, gets a start marker and a timestamp.
            using (TextWriter writer = m_File.AppendText())
            {
                writer.WriteLine(s_LogStartedLine);
                writer.WriteLine(DateTime.Now.ToString("o"));
            }
        }

        private FileInfo GetFileName()
        {
            // LoggingPath is fixed the first time it is read, so after midnight the new day's file
            // still lands in the first day's folder.
            return new FileInfo(Path.Combine(LogPathHelper.LoggingPath.FullName,
                 string.Format(s_LogFileFormat, LogFileName, DateTime.Now)));
        }
    }
}
