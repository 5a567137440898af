/*
 * Parses the command line once into a static SetupArguments instance and exposes its values
 * through static properties. Parse must run first, because every property dereferences the stored
 * instance.
 */
namespace InTouch.Bootstrap.Services.Arguments;

using CommandLine;
using System;
using System.Globalization;
using System.Linq;

public static class RunArguments
{
    private static SetupArguments? _parsedArguments;

    public static string? Cache => _parsedArguments!.Cache;

    public static bool Quiet => _parsedArguments!.Quiet;

    public static bool RebootIfNeeded => _parsedArguments!.RebootIfNeeded;

    /// <summary>
    /// Returns default both when no time was given and when the text does not parse under the
    /// invariant culture, so callers cannot tell the two apart.
    /// </summary>
    public static DateTimeOffset RebootScheduledAt
    {
        get
        {
            if (!HasScheduledReboot)
            {
                return default;
            }

            return !DateTimeOffset.TryParse(_parsedArguments!.ScheduledAt, CultureInfo.InvariantCulture, DateTimeStyles.None, out var scheduledAt) ? default : scheduledAt;
        }
    }

    public static int Language => _parsedArguments!.Language;

    public static bool Parse(string[] arguments)
    {
        // Quiet mode is detected from the raw arguments before parsing because it decides how
        // strict parsing is. This check is an exact, case-sensitive match, even though the parser
        // itself ignores case.
        var onSilentMode = arguments.Contains($"-{SetupArguments.GetShortName(nameof(SetupArguments.Quiet))}") ||
                           arguments.Contains($"--{SetupArguments.GetLongName(nameof(SetupArguments.Quiet))}");

        return new Parser(with =>
                   {
                       with.CaseSensitive = false;
                       with.IgnoreUnknownArguments = !onSilentMode;
                   })
            .ParseArguments<SetupArguments>(arguments)
            .MapResult(opts =>
                       {
                           _parsedArguments = opts;
                           return true;
                       },
                       errors =>
                       {
                           // In quiet mode a parse error is fatal and no arguments are stored.
                           // Otherwise unknown arguments are ignored and any remaining error falls
                           // back to default settings.
                           if (onSilentMode)
                           {
                               Console.WriteLine("Failed to parse arguments");
                               return false;
                           }

                           Console.WriteLine("Failed to parse arguments, default configurations will be used.");
                           _parsedArguments = new SetupArguments();
                           return true;
                       });
    }

    private static bool HasScheduledReboot => !string.IsNullOrWhiteSpace(_parsedArguments!.ScheduledAt);
}
