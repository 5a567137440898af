using InTouch.Switcher.Services;

namespace InTouch.Service.Tests;

/// <summary>
/// The switcher's rules: a staged version ends the run with its stage result; a version that fails
/// to stage is rolled back to the previous one, and the rollback's result is the exit code.
/// </summary>
public class SwitcherRulesTests
{
    private const string Guid = "0b9f7e5e-2b1c-4c55-9a51-9d0c2f1a0001";

    [Fact]
    public async Task A_stage_result_other_than_a_failed_stage_is_the_exit_code_and_nothing_is_rolled_back()
    {
        // FailedToLoadManifest is not FailedToStage, so no rollback may happen.
        var manager = new RecordingStageManager(StageResult.FailedToLoadManifest, RollbackResult.RolledBackWithSuccess);

        var (code, _) = await new ProgramExecutor(manager).Execute(Args("--previousversion", "0.9.0"));

        // The exit code is the stage result's enum value cast to int.
        Assert.Equal((int)StageResult.FailedToLoadManifest, code);
        Assert.Null(manager.RolledBackTo);
    }

    [Fact]
    public async Task A_failed_stage_rolls_back_to_the_previous_version()
    {
        var manager = new RecordingStageManager(StageResult.FailedToStage, RollbackResult.RolledBackWithSuccess);

        var (code, _) = await new ProgramExecutor(manager).Execute(Args("--previousversion", "0.9.0"));

        // After a failed stage, the rollback's result becomes the exit code instead of the stage
        // result.
        Assert.Equal((int)RollbackResult.RolledBackWithSuccess, code);
        // The rollback uses the --previousversion value, not --version.
        Assert.Equal("0.9.0", manager.RolledBackTo);
    }

    [Fact]
    public async Task Missing_required_options_stage_nothing()
    {
        var manager = new RecordingStageManager(StageResult.Success, RollbackResult.RolledBackWithSuccess);

        // --version, --channel and --guid are missing.
        var (code, _) = await new ProgramExecutor(manager).Execute(new[] { "--app", "Demo" });

        // -1 is the exit code when the options do not parse, and Stage is never called.
        Assert.Equal(-1, code);
        Assert.False(manager.Staged);
    }

    private static string[] Args(params string[] more) =>
        new[] { "--app", "Demo", "--version", "1.0.0", "--channel", "Stable", "--guid", Guid }.Concat(more).ToArray();

    /// <summary>
    /// This stage manager records the calls and returns fixed results.
    /// </summary>
    private class RecordingStageManager(StageResult stage, RollbackResult rollback) : IStageManager
    {
        public bool Staged { get; private set; }
        public string RolledBackTo { get; private set; }

        public Task<StageResult> Stage(string app, string version, string channel, System.Guid operationGuid, CancellationTokenSource cancellationTokenSource)
        {
            Staged = true;
            return Task.FromResult(stage);
        }

        public Task<RollbackResult> RollBack(string app, string version, string channel, System.Guid operationGuid, CancellationTokenSource cancellationTokenSource)
        {
            RolledBackTo = version;
            return Task.FromResult(rollback);
        }
    }
}
