/*
 * Maps the command switch to an operation and hands off to the matching runner. It returns that
 * runner's ReturnValues result, or an argument or operation error.
 */
using Velnonor.Licensing.InTouchProxy.Runners;
using Velnonor.Licensing.Logging;
using System.Collections.Generic;

namespace Velnonor.Licensing.InTouchProxy;

internal class Runner
{
    private readonly Dictionary<string, Operations> _operations = new()
    {
        { string.Empty, Operations.None },
        { "lm", Operations.LicensingManager },
        { "sc", Operations.StartService },
    };

    internal ReturnValues Run(Options options)
    {
        Log.For(this).Debug("Command = {command}", options?.Command);

        // Null options or a blank command return InvalidArguments before any lookup.
        if (options is null || string.IsNullOrWhiteSpace(options.Command))
            return ReturnValues.InvalidArguments;

        // The lookup is case-sensitive. An unknown command such as "LM" yields the default None,
        // which the switch reports as InvalidOperation.
        Operations operation = _operations.GetValueOrDefault(options.Command);
        Log.For(this).Debug("Operation = {operation}", operation);

        return operation switch
        {
            Operations.LicensingManager => new LicensingManagerRunner(options).Run(),
            Operations.StartService => new StartServiceRunner().Run(),
            _ => ReturnValues.InvalidOperation,
        };
    }
}
