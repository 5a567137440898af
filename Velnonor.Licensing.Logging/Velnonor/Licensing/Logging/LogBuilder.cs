using System;
using Velnonor.Licensing.Logging.Serilog;
using global::Serilog;

namespace Velnonor.Licensing.Logging
{
    public static class LogBuilder
    {
        /// <summary>
        /// Sends every logger from <see cref="Log"/> to the licensing log file in the given folder.
        /// </summary>
        public static void AddLogging(string logFolder)
        {
            global::Serilog.Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .Enrich.FromLogContext()
                .WriteToLicensingFile(logFolder)
                .CreateLogger();

            AppDomain.CurrentDomain.ProcessExit += (_, _) => global::Serilog.Log.CloseAndFlush();
        }
    }
}
