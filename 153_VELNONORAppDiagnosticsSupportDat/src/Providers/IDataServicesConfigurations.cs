/*
 * Exposes the folder and file name the JSON repository is stored under.
 */
namespace VELNONOR.AppDiagnostics.SupportData.Logs.Providers
{
    public interface IDataServicesConfigurations
    {
        string RepositoryPath { get; }
        string RepositoryName { get; }
    }
}
