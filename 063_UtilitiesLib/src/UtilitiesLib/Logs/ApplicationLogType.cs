/*
 * Log entry categories passed to Logger, as Directories does with Error.
 */
namespace UtilitiesLib.Logs
{
    public enum ApplicationLogType
    {
        Information,
        Warning,
        Error,
        Processing
    }
}
