namespace InTouch.Workflows.MediatR.Events
{
    /// <summary>
    /// Raised when a workflow step failed.
    /// </summary>
    public interface IManifestBaseStepFailedEvent : IManifestEvent
    {
    }

    /// <summary>
    /// A staging step failed; the staging saga rolls the stage back.
    /// </summary>
    public interface IStagingFailedEvent : IManifestEvent
    {
    }

    public interface IStagingPassedEvent : IManifestEvent
    {
    }

    public interface IUnstagingPassedEvent : IManifestEvent
    {
    }

    public interface IUnstagingFailedEvent : IManifestEvent
    {
    }
}
