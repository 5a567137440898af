/*
 * Parses the arguments and stages the requested version; only when staging itself fails does it
 * roll back to the previous version. The outcome becomes an exit code and a message.
 */
using CommandLine;

namespace InTouch.Switcher.Services;

#pragma warning disable CS8618
public class ProgramExecutor
{
    private readonly IStageManager _stageManager;

    public ProgramExecutor(IStageManager stageManager)
    {
        _stageManager = stageManager;
    }

    public async Task<(int, string)> Execute(IEnumerable<string> args)
    {
        Options options;
        var (success, option) = ParseArguments(args);

        if (!success)
        {
            // Parse failure yields exit code -1, which lies outside both enum ranges.
            return (-1, "Failed to parse arguments");
        }
        
        options = option;

        var cancellationTokenSource = new CancellationTokenSource();
        // The Guid constructor throws on text that is not a valid GUID, and the same operation id
        // is passed to both staging and rollback.
        var operationGuid = new Guid(options.Guid);

        var stageResult = await _stageManager.Stage(options.App, options.Version, options.Channel, operationGuid, cancellationTokenSource);

        switch (stageResult)
        {
            case StageResult.Success:
            case StageResult.FailedToLoadManifest:
            case StageResult.ApplicationIsNotInstalled:
                return ((int)stageResult, stageResult.ToDescriptionString());
            // Only a failed staging run triggers rollback, while a missing install or manifest
            // returns at once. If no previous version is given, rollback returns
            // NoVersionToRollBack, code 12.
            case StageResult.FailedToStage:
                var rollbackResult = await _stageManager.RollBack(options.App, options.PreviousVersion, options.Channel, operationGuid, cancellationTokenSource);
                return ((int)rollbackResult, rollbackResult.ToDescriptionString());
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private (bool, Options) ParseArguments(IEnumerable<string> args)
    {
        Options options = null;
        var parseResult = Parser.Default.ParseArguments<Options>(args)
            .WithParsed(o => options = o);

        var success = parseResult.Tag == ParserResultType.Parsed;

        return (success, options);
    }
}
