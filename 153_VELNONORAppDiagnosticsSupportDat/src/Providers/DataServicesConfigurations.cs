/*
 * Supplies the repository location. RepositoryPath is read from ApplicationFolder.ApplicationData
 * once at construction, while RepositoryName is rebuilt on each access as AppName plus ".db", so
 * "Tool" gives "Tool.db".
 */
using System.Diagnostics.CodeAnalysis;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Helper;

namespace VELNONOR.AppDiagnostics.SupportData.Logs.Providers
{
    [ExcludeFromCodeCoverage]
    internal class DataServicesConfigurations : IDataServicesConfigurations
    {
        public DataServicesConfigurations()
        {
            RepositoryPath = ApplicationFolder.ApplicationData;
        }

        public string AppName => ApplicationFolder.AppName;
        public string RepositoryPath { get; }

        public string RepositoryName => AppName + ".db";
    }
}
