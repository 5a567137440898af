/*
 * Declares a public persisted stream holding one AppSideOperationReport, which starts with an
 * Unknown status, plus the report shape of application, type and status.
 */
using Flow.Reactive.Streams.Persisted;

namespace InTouch.App.Flow.Operations.Streams;

public class AppSideOperationProgresses : PersistedStream<AppSideOperationReport>
{
    public override bool Public { get; } = true;

    /// <summary>
    /// The getter-with-initializer keeps one shared initial instance rather than building a new one
    /// on each read.
    /// </summary>
    public override AppSideOperationReport InitialState { get; } = new AppSideOperationReport { Status = AppSideOperationStatus.Unknown };
}

public class AppSideOperationReport : PersistedStreamData
{
    public string Application { get; set; }

    public string Type { get; set; }

    public AppSideOperationStatus Status { get; set; }
}
