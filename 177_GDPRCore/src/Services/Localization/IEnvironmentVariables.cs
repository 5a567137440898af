/*
 * Read-only indexer that returns the value for a named variable.
 */
namespace GDPR.Core.Services.Localization
{
    internal interface IEnvironmentVariables
    {
        string this[string variable] { get; }
    }
}
