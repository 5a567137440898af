namespace InTouch.Domain
{
    /// <summary>
    /// Kinds of application a manifest's Type names (stored as text in InstalledVersions.Type).
    /// </summary>
    public static class ApplicationTypes
    {
        public const string Executable = "Executable";
    }
}
