/*
 * Appends timestamped, typed lines to a per-session text file in the temp folder and echoes each
 * line through TraceUtil. Initialize must be called first; until then, and after CloseSession,
 * every Write call returns without any output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Velnonor.Licensing.HASPDriverDeploy.Utils
{
    public static class FileLogger
    {
        private static bool _initialized = false;
        private static string _logFilePath;
        /// <summary>
        /// Name of a system-wide mutex, so processes using the same name append to log files one at
        /// a time.
        /// </summary>
        private static readonly string _logFileMutex = "Licensing_Log_File_Mutex";

        public static void Initialize(string sessionId)
        {
            var logFileName = CurrentSessionLogFileName(sessionId);
            _logFilePath = Path.Combine(Path.GetTempPath(), logFileName);
            TraceUtil.TraceIt($"Writing to Log file [{_logFilePath}]");
            _initialized = true;
        }

        public static void WriteInfo(string content)
        {
            WriteContent(content, "INFO");
        }

        public static void WriteWarning(string content)
        {
            WriteContent(content, "WARNING");
        }

        public static void WriteError(string content)
        {
            WriteContent(content, "ERROR");
        }

        public static void WriteSysError(string content)
        {
            WriteContent(content, "SYS_ERROR");
        }

        /// <summary>
        /// The session id is not used; this only turns further writes off.
        /// </summary>
        public static void CloseSession(string sessionId)
        {
            _initialized = false;
        }

        /// <summary>
        /// Produces HASPDriverDeploy_&lt;yyyyMMdd&gt;_&lt;sessionId&gt;.txt, so runs on the same
        /// day still get separate files through the session id.
        /// </summary>
        private static string CurrentSessionLogFileName(string sessionId)
        {
            var date = DateTime.Now;
            return $"HASPDriverDeploy_{date:yyyyMMdd}_{sessionId}.txt";
        }

        /// <summary>
        /// Each line has the form timestamp;TYPE;content. Any exception, including a failed file
        /// write, is caught and only traced, so logging does not interrupt the caller.
        /// </summary>
        private static void WriteContent(string content, string type)
        {
            try
            {
                if (!_initialized)
                {
                    return;
                }
                var date = DateTime.Now;
                var contentFinal = $"{date:yyyy-MM-dd HH:mm:ss};{type};{content}";

                TraceUtil.TraceIt(contentFinal);

                using (var logFileMutex = new Mutex(false, _logFileMutex))
                {
                    logFileMutex.WaitOne();
                    File.AppendAllLines(_logFilePath, new List<string>() { contentFinal });
                    logFileMutex.ReleaseMutex();
                }
            }
            catch (Exception ex)
            {
                TraceUtil.TraceIt("ERROR: " + ex.Message);
            }
        }
    }
}
