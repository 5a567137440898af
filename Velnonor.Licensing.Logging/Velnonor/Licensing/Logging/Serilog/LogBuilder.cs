using System;
using System.IO;
using System.Reflection;
using global::Serilog;

namespace Velnonor.Licensing.Logging.Serilog
{
    public static class LogBuilder
    {
        /// <summary>
        /// Sends every logger from <see cref="Log"/> to a daily file named after the entry
        /// assembly in the given folder, keeping 10 files.
        /// </summary>
        public static void AddLogging(string logFolder)
        {
            var name = Assembly.GetEntryAssembly()?.GetName().Name ?? "Velnonor.Licensing";

            global::Serilog.Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .Enrich.FromLogContext()
                .WriteTo.File(Path.Combine(logFolder, name + "-.log"),
                    rollingInterval: RollingInterval.Day,
                    retainedFileCountLimit: 10,
                    shared: true)
                .CreateLogger();

            AppDomain.CurrentDomain.ProcessExit += (_, _) => global::Serilog.Log.CloseAndFlush();
        }
    }
}
