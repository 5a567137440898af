using System.Threading;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure;

namespace VELNONOR.AppDiagnostics.SupportData.Files.ProcessExecutors
{
    /// <summary>
    /// Configures a Process to execute
    /// </summary>
    public class ProcessConfiguration
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessConfiguration"/> class.
        /// </summary>
        /// <param name="commandName">Name of the command to Execute.</param>
        /// <param name="commandArguments">Command arguments.</param>
        /// <param name="resultFilePath">Optional filepath to the result file.</param>
        /// <param name="token">The token, usually to cancel the process</param>
        public ProcessConfiguration(string commandName, string commandArguments, string resultFilePath, CancellationToken token)
        {
            // All three strings must be non-null and non-empty, so a command with no arguments
            // cannot be configured even though the result path is documented as optional.
            commandName.ArgumentNotNullOrEmptyString(nameof(commandName));
            commandArguments.ArgumentNotNullOrEmptyString(nameof(commandArguments));
            resultFilePath.ArgumentNotNullOrEmptyString(nameof(resultFilePath));
            CommandName = commandName;
            CommandArguments = commandArguments;
            ResultFilePath = resultFilePath;
            // The token is stored as given; executors register on it at construction, so
            // cancellation before execution kills nothing yet.
            Token = token;
        }

        /// <summary>
        /// Gets the name of the command to Execute.
        /// </summary>
        public string CommandName { get; }

        /// <summary>
        /// Gets the command arguments.
        /// </summary>
        public string CommandArguments { get; }

        /// <summary>
        /// Gets the path to result file.
        /// </summary>
        /// <value>
        /// The file path to result file.
        /// </value>
        public string ResultFilePath { get; }

        /// <summary>
        /// Gets the token to cancel execution.
        /// </summary>
        public CancellationToken Token { get; }
    }
}
