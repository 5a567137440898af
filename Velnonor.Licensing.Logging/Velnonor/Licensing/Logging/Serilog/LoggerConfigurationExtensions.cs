using System.IO;
using System.Reflection;
using global::Serilog;

namespace Velnonor.Licensing.Logging.Serilog
{
    public static class LoggerConfigurationExtensions
    {
        /// <summary>
        /// A daily file named after the entry assembly in the given folder, 10 files kept, shared
        /// between processes.
        /// </summary>
        public static LoggerConfiguration WriteToLicensingFile(this LoggerConfiguration configuration, string logFolder)
        {
            var name = Assembly.GetEntryAssembly()?.GetName().Name ?? "Velnonor.Licensing";

            return configuration.WriteTo.File(Path.Combine(logFolder, name + "-.log"),
                rollingInterval: RollingInterval.Day,
                retainedFileCountLimit: 10,
                shared: true);
        }
    }
}
