namespace GarviTor.General.Regex
{
    public static class RegexSubstrings
    {
        /// <summary>
        /// A signed decimal number with an optional exponent (one capturing group of its own, the digits before the exponent).
        /// </summary>
        public const string FloatingPointRegex = @"[-+]?([0-9]+\.?[0-9]*|\.[0-9]+)(?:[eE][-+]?[0-9]+)?";
    }
}
