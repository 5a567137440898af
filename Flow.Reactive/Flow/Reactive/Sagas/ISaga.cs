namespace Flow.Reactive.Sagas
{
    /// <summary>
    /// A long-lived listener of the flow outside any module; it starts when it is created.
    /// </summary>
    public interface ISaga
    {
    }
}
