namespace InTouch.Bootstrap.Services.Tasks.Progress;

/// <summary>
/// Progress of one operation, optionally placed in a window of the overall progress.
/// </summary>
public class ProgressEventArgs : EventArgs
{
    /// <summary>
    /// Window start and size are percentages of the overall progress; the defaults cover the whole
    /// range.
    /// </summary>
    internal ProgressEventArgs(ProgressType progressType, long elapsed, long expectedTotal, int progressWindowStartPercentage = 0, int progressWindowPercentage = 100)
    {
        ProgressType = progressType;
        Elapsed = elapsed;
        ExpectedTotal = expectedTotal;
        ProgressWindowStartPercentage = progressWindowStartPercentage;
        ProgressWindowPercentage = progressWindowPercentage;
    }

    public long Elapsed { get; }
    public long ExpectedTotal { get; }
    public int ProgressWindowStartPercentage { get; }
    public int ProgressWindowPercentage { get; }

    /// <summary>
    /// Progress percent of current operation only
    /// </summary>
    public int CurrentPercentage => ExpectedTotal <= 0 ? 0 : (int)((Elapsed * 100L) / ExpectedTotal);

    /// <summary>
    /// Progress per thousands of current operation within summary progress
    /// </summary>
    public int GlobalPerMille =>
        ExpectedTotal <= 0
            ? ProgressWindowStartPercentage * 10
            : (int)((Elapsed * ProgressWindowPercentage * 10L) / ExpectedTotal + (ProgressWindowStartPercentage * 10));

    /// <summary>
    /// Progress percent of current operation within summary progress
    /// </summary>
    public int GlobalPercentage => GlobalPerMille / 10;

    public ProgressType ProgressType { get; }
}
