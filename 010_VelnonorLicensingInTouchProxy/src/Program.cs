/*
 * Entry point: sets up client logging, parses the arguments into Options, runs the selected
 * operation and sets the process exit code from its result.
 */
using Velnonor.Licensing.Logging;
using Velnonor.Licensing.Logging.Serilog;
using System.Collections.Generic;

namespace Velnonor.Licensing.InTouchProxy;

internal class Program
{
    private static void Main(string[] args)
    {
        LogBuilder.AddLogging(LicensingFolder.LogFolderClient);
        Log.For<Program>().Information("Starting");

        // The ReturnValues member becomes the exit code, for example InvalidArguments gives
        // 0x1000.
        int result = (int)new Runner().Run(GetOptionsFromArgs(args));

        System.Environment.ExitCode = result;
        Log.For<Program>().Information($"Exiting, code 0x{result:X}");
    }

    private static Options GetOptionsFromArgs(IEnumerable<string> args)
    {
        return CommandLine.Parser.Default.ParseArguments<Options>(args).Value!;
    }
}
