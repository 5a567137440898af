/*
 * Builds the dependency container for one download run. Configuration comes from appsettings.json
 * plus an optional environment-specific file. Microsoft service registrations are merged into a
 * StructureMap container, which also gets a local folder context rooted at the given directory and
 * stubs in place of IPC and database storage. The Files SDK is installed on the finished container
 * before it is returned for callers to resolve services from.
 */
using InTouch.Conventions;
using InTouch.DataServicesClient;
using InTouch.DataServicesV2.Api.Sdk.Registration;
using InTouch.Downloader;
using InTouch.FilesManagement;
using InTouch.IPC.Publisher.Abstractions;
using InTouch.Logging;
using InTouch.MediatR;
using InTouch.Metrics;
using InTouch.Sqlite.Repositories.Applications;
using InTouch.Sqlite.Repositories.Files;
using InTouch.Workflows.DependencyInjection;
using Files.Sdk.Installation;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using StructureMap;

namespace InTouch.SetupContentFileDownloader
{
    internal static class Bootstrapper
    {
        public static IContainer StartUp(string repositoryDirPath)
        {
            var serviceCollection = new ServiceCollection();

            // The base path is the process working directory, so appsettings.json must sit there
            // or Build throws, because that file is not optional. When DOTNET_ENVIRONMENT is
            // unset, the second file name becomes "appsettings..json", which is optional and
            // skipped if absent.
            var configuration = new ConfigurationBuilder()
                .SetBasePath(System.Environment.CurrentDirectory)
                .AddJsonFile("appsettings.json", optional: false, reloadOnChange: true)
                .AddJsonFile($"appsettings.{System.Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT")}.json", optional: true, reloadOnChange: true)
                .Build();

            serviceCollection.AddSingleton<IConfiguration>(configuration);
            serviceCollection.AddDataServicesApiSdk(configuration);
            serviceCollection.AddAutoMapper(typeof(DataServicesClientRegistry));

            var container = new Container(cfg =>
            {
                cfg.For<IProvideInTouchFolderContext>()
                    .Use(() => new LocalInTouchFolderContext(repositoryDirPath)).Singleton();
                cfg.For<IMessagePublisherFactory>().Use<StubbedIPCPublisherFactory>().Singleton();
                cfg.For<IApplicationRepository>().Use<StubbedApplicationRepository>().Singleton();
                cfg.For<IFilesRepository>().Use<StubbedFilesRepository>().Singleton();

                cfg.AddRegistry<ContentFileDownloaderLoggingRegistry>();
                cfg.AddRegistry<WorkflowsRegistry>();
                cfg.AddRegistry<CommonDownloaderRegistry>();
                cfg.AddRegistry<MediatRRegistry>();
                cfg.AddRegistry<DataServicesClientRegistry>();
                cfg.AddRegistry<FilesManagementRegistry>();
                cfg.AddRegistry<MetricsRegistry>();
                
                // Populate copies the ServiceCollection registrations into StructureMap, so the
                // data services SDK and AutoMapper registrations must be added to the collection
                // before this runs.
                cfg.Populate(serviceCollection);
            });
            container.InstallFilesSdk();
            return container;
        }

    }
}
