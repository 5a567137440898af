/*
 * Gathers Windows diagnostics for a support package. It exports one event log channel filtered to
 * events since a given time, runs msinfo32 to write a system-information file, and copies log
 * files into a zip archive. The two export methods report their outcome as a bool.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.IO.Compression;

using Velnonor.Logging;
using InTouch.Conventions;

namespace InTouch.Bootstrap.SupportData;

internal static class WindowsSupportData
{
    public static bool GenerateEvtxEventLogFile(string logCategory, DateTime logTime, string logFilePath)
    {
        try
        {
            // The query keeps events no older than the time since logTime, e.g. a logTime ten
            // minutes ago gives 600000 ms; TotalMilliseconds is cast to int.
            var elapsedTime = DateTime.Now - logTime;
            var query = @$"<QueryList>
    <Query Id=""0"" Path=""{logCategory}"">
        <Select Path=""{logCategory}"">
            *[System[TimeCreated[timediff(@SystemTime) &lt;= {(int)elapsedTime.TotalMilliseconds}]]]
        </Select>
    </Query>
</QueryList>";

            using var eventLogSession = new EventLogSession();
            eventLogSession.ExportLogAndMessages(logCategory, PathType.LogName, query, logFilePath, false, null);

            return true;
        }
        catch (EventLogException eventLogException) //This exception may be caused by the chosen Windows language being different than English(UK)
        {
            Console.WriteLine(eventLogException.ToString());
            // Returns true only when the exception text equals the system message for this Win32
            // code, so that one failure still counts as a finished export.
            var win32Exception = new Win32Exception(267);
            return win32Exception.Message.Equals(eventLogException.Message);
        }
        catch
        {
            return false;
        }
    }

    public static bool GenerateMsInfoFile(string msInfoFilePath)
    {
        var operationStartInfo = new ProcessStartInfo
        {
            FileName = "msinfo32",
            Arguments = $@"/nfo ""{msInfoFilePath}""",
            UseShellExecute = false
        };

        // Blocks the caller until msinfo32 exits; a non-zero exit code is logged and reported as
        // false.
        var operationProcess = Process.Start(operationStartInfo);

        operationProcess.WaitForExit();

        if (operationProcess.ExitCode != 0)
        {
            Log.For(typeof(WindowsSupportData)).Error($"Error creating MSInfo file. Exit code: {operationProcess.ExitCode}");
            return false;
        }

        return true;
    }

    public static void AddLogFileToZip(ZipArchive zip, FileInfo file)
    {
        // The entry name is the path relative to the VELNONOR folder, so the archive keeps that folder
        // layout.
        var entryName = file.FullName.Replace(InTouchEnvironment.VelnonorFolder.FullName, "");
        // Remove slashs from start and end paths
        entryName = entryName.Trim('\\');

        var logEntry = zip.CreateEntry(entryName);
        logEntry.LastWriteTime = file.LastWriteTime;

        // WriteLine adds a line break after the content, so each entry ends with one extra
        // newline.
        using (var writer = new StreamWriter(logEntry.Open()))
        {
            var fileContent = SafeReadFile(file.FullName);
            writer.WriteLine(fileContent);
        }
    }

    /// <summary>
    /// Lets a log that another process still holds open for writing be read without a sharing
    /// error.
    /// </summary>
    private static string? SafeReadFile(string filePath)
    {
        string? content = null;
        // Open the file with read-only and share read-write mode
        using (FileStream fs = new(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        using (StreamReader reader = new(fs))
        {
            content = reader.ReadToEnd();
        }
        return content;
    }
}
