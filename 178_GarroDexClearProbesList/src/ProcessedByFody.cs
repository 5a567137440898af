/*
 * Records the Fody and Costura versions as constants; contains no logic.
 */
using System.Diagnostics.CodeAnalysis;

[SuppressMessage("ReSharper", "InconsistentNaming")]
internal class ProcessedByFody
{
    internal const string FodyVersion = "3.1.3.0";
    internal const string Costura     = "3.1.0.0";
}
