using Velnonor.Logging;

namespace InTouch.Logging.Configuration;

/// <summary>
/// The logger and logger factory built for one program.
/// </summary>
public interface ILogBuilder
{
    ILogger DefaultLogger { get; }

    ILoggerFactory DefaultLoggerFactory { get; }
}
