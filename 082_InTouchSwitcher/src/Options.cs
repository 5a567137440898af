/*
 * Command-line options parsed by CommandLineParser; app, version, channel and guid are mandatory,
 * while the previous version is optional and only feeds the rollback.
 */
using CommandLine;

namespace InTouch.Switcher;

#pragma warning disable CS8618
internal class Options
{
    [Option("app", Required = true)]
    public string App { get; set; }

    [Option("previousversion", Required = false)]
    public string PreviousVersion { get; set; }

    [Option("version", Required = true)]
    public string Version { get; set; }

    [Option("channel", Required = true)]
    public string Channel { get; set; }

    [Option("guid", Required = true)]
    public string Guid { get; set; }
}
