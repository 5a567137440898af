namespace GarviTor.General.Regex
{
    public static class RegexSubstrings
    {
        /// <summary>
        /// A signed decimal number with an optional exponent (no capturing groups of its own).
        /// </summary>
        public const string FloatingPointRegex = @"[-+]?(?:[0-9]+\.?[0-9]*|\.[0-9]+)(?:[eE][-+]?[0-9]+)?";
    }
}
