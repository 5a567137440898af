/*
 * Runs a configured process; Execute returns a string result, such as a file path.
 */
using System;
using System.Diagnostics;

namespace VELNONOR.AppDiagnostics.SupportData.Files.ProcessExecutors
{
    public interface IExecuteProcess : IDisposable
    {
        ProcessStartInfo StartInfo { get; }

        string Execute();

        void Close();
    }
}
