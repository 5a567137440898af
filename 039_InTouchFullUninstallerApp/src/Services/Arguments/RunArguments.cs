/*
 * Parses the command line into a shared options instance, which the static Quiet and Language
 * properties then read. Parse must run first: Language dereferences the stored instance, while
 * Quiet treats a missing one as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandLine;

namespace InTouch.FullUninstallerApp.Services.Arguments;

public static class RunArguments
{
    private static UninstallToolArguments _parsedArguments;

    public static bool Quiet => _parsedArguments is { Quiet: true };
    public static int Language => _parsedArguments.Language;

    public static bool Parse(string[] arguments)
    {
        // Quiet mode is detected by an exact match on the raw arguments before parsing, because it
        // decides how strict the parser and its failure handling are.
        var onSilentMode = arguments.Contains($"-{UninstallToolArguments.GetShortName("Quiet")}") || arguments.Contains($"--{UninstallToolArguments.GetLongName("Quiet")}");
        var result = new CommandLine.Parser(with => 
        { 
            with.CaseSensitive = false; 
            with.IgnoreUnknownArguments = !onSilentMode; 
        }).ParseArguments<UninstallToolArguments>(arguments);
        
        return result.MapResult(
            (UninstallToolArguments opts) =>
            {
                _parsedArguments = opts;
                return true;
            },
            (IEnumerable<CommandLine.Error> errors) =>
            {
                // In quiet mode a parse error makes Parse return false; otherwise it falls back to
                // default options and returns true.
                if (onSilentMode)
                {
                    Console.WriteLine("Failed to parse arguments");
                    return false;
                }
                else
                {
                    Console.WriteLine("Failed to parse arguments, default configurations will be used.");
                    _parsedArguments = new UninstallToolArguments();
                    return true;
                }
            });
    }
}
