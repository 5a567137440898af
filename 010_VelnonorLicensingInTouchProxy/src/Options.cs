/*
 * Holds the command and client id parsed from command-line switches.
 */
using CommandLine;

namespace Velnonor.Licensing.InTouchProxy;

internal class Options
{
    [Option("command")]
    public string? Command { get; set; }

    [Option("clientId")]
    public string? ClientId { get; set; }
}
