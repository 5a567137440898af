/*
 * Defines a command-line flag, parsed by the CommandLine library, that concrete option classes
 * inherit.
 */
using CommandLine;

namespace InTouch.Configurations.Host
{
    public abstract class HostOptions
    {
        /// <summary>
        /// The flag is optional and stays false unless showCmd is given.
        /// </summary>
        [Option("showCmd", Required = false, Default = false,
          HelpText = "If supplied, install utility will execute and prompt a command line to display output=")]
        public bool ShowCmd { get; set; }
    }
}
