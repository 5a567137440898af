/*
 * Collects Windows diagnostics into files. It exports recent events from a named event log to a
 * file, runs msinfo32 to write a system information file, and copies log files into a zip archive.
 * The methods are independent; the caller supplies every path and the archive.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.IO.Compression;
using Velnonor.Logging;
using InTouch.Conventions;

namespace InTouch.App.SupportData
{
    internal static class WindowsSupportData
    {
        public static bool GenerateEvtxEventLogFile(
            string logCategory,
            DateTime logTime,
            string logFilePath)
        {
            bool logFileGenerated;
            try
            {
                // The window is expressed as an age in milliseconds. For example, a logTime two
                // hours before now gives diff.TotalMilliseconds of 7,200,000, so events at most
                // that old are selected.
                var now = DateTime.Now;
                var diff = now - logTime;

                // The "<=" is written as "&lt;=" because the query is XML. timediff(@SystemTime)
                // is each event's age in milliseconds.
                string query = $@"<QueryList>
    <Query Id=""0"" Path=""{logCategory}"">
        <Select Path=""{logCategory}"">
            *[System[TimeCreated[timediff(@SystemTime) &lt;= {(int)diff.TotalMilliseconds}]]]
        </Select>
    </Query>
</QueryList>";

                using var eventLogSession = new EventLogSession();
                // false sets tolerateQueryErrors off, so query errors throw; a null culture uses
                // the current culture for messages.
                eventLogSession.ExportLogAndMessages(
                    logCategory, PathType.LogName,
                    query,
                    logFilePath,
                    false,
                    null);

                logFileGenerated = true;
            }
            catch (EventLogException elex)
            {
                Console.WriteLine(elex.ToString());
                // An EventLogException whose message equals the system message for error 267 still
                // counts as generated. Any other EventLogException, and any other exception,
                // returns false.
                logFileGenerated = new Win32Exception(267).Message.Equals(elex.Message);
            }
            catch
            {
                logFileGenerated = false;
            }

            return logFileGenerated;
        }

        public static bool GenerateMsInfoFile(string msInfoFilePath)
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = "msinfo32",
                UseShellExecute = false
            };
            startInfo.ArgumentList.Add("/nfo");
            // A null path is passed as an empty argument rather than being rejected.
            startInfo.ArgumentList.Add(msInfoFilePath ?? string.Empty);
            var executeProcess = Process.Start(startInfo);

            // Blocks the caller until msinfo32 exits. Only exit code 0 counts as success.
            executeProcess.WaitForExit();

            if (executeProcess.ExitCode != 0)
            {
                Log.For(typeof(WindowsSupportData)).Error($"Error creating MSInfo file. Exit code: {executeProcess.ExitCode}");
                return false;
            }
            
            return true;
        }

        public static void AddLogFileToZip(ZipArchive zip, FileInfo file)
        {
            // Entry names are relative to the VELNONOR folder with leading and trailing backslashes
            // trimmed; files outside it keep their full path.
            var entryName = file.FullName.Replace(InTouchEnvironment.VelnonorFolder.FullName, "").Trim('\\');
            var entry = zip.CreateEntry(entryName);
            // Keeps the source file's timestamp on the archive entry instead of the time the
            // archive was created.
            entry.LastWriteTime = file.LastWriteTime;
            using var entryStream = entry.Open();
            using var streamWriter = new StreamWriter(entryStream);
            var content = SafeReadFile(file.FullName);
            // WriteLine adds a newline after the content, so each entry ends with one extra line
            // break.
            streamWriter.WriteLine(content);
        }

        private static string? SafeReadFile(string filePath)
        {
            string? fileContent = null;
            // FileShare.ReadWrite lets the file be read while another process still has it open
            // for writing.
            using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var sr = new StreamReader(fs))
            {
                fileContent = sr.ReadToEnd();
            }

            return fileContent;
        }
    }
}
