namespace GarroDex.Presentation.EightAxis
{
    /// <summary>
    /// This class shares its name with GarroDex.Presentation.Constants, so qualify the namespace
    /// when both are in scope.
    /// </summary>
    public static class Constants
    {
        public const string ProductName = "8-Axis";
    }
}
