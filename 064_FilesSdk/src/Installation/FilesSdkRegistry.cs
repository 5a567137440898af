/*
 * Registers the SDK's services in a StructureMap registry, binding each interface to its
 * implementation and lifetime. The download and upload client factories are singletons, so a
 * container builds each of them once, along with the client cache each one resolves in its
 * constructor. Most other services are transient and are built fresh for each resolution.
 */
using System.Reactive.Concurrency;
using Files.Sdk.Public;
using Files.Sdk.Services;
using Flow.Rx.Extensions.Schedulers;
using StructureMap;

namespace Files.Sdk.Installation {
    internal class FilesSdkRegistry : Registry {
        public FilesSdkRegistry() {
            For<IDownloadClientFactory>().Use<DownloadClientsCache>().Singleton();
            For<IUploadClientFactory>().Use<UploadClientsCache>().Singleton();
            // Open generic binding: any IClientsCache<T> resolves to ClientsCache<T>, and
            // transient means each resolution gets its own empty dictionary.
            For(typeof(IClientsCache<>)).Use(typeof(ClientsCache<>)).Transient();
            For<IHashCalculator>().Use<HashCalculator>().Transient();
            For<IFileSystemManager>().Use<FileSystemManager>().Transient();
            For<IClientStorageCredentials>().Use<ClientStorageCredentials>().Transient();
            For<IClientStorageConfigurations>().Use<ClientStorageConfigurations>().Transient();
            For<IClientCdnCredentials>().Use<ClientCdnCredentials>().Transient();
            For<IClientCdnConfigurations>().Use<ClientCdnConfigurations>().Transient();
            For<IFilePruner>().Use<FilePruner>().Transient();
            For<IFileChecker>().Use<FileChecker>().Transient();
            For<IDownloader>().Use<Downloader>().Transient();
            For<ICacheDownloader>().Use<CacheDownloader>().Transient();
            For<ISchedulerProvider>().Use<SchedulerProvider>().Transient();
            For<IPathFactory>().Use<PathFactory>().Transient();
            // No lifecycle is given for the two entry points, so the container's default applies
            // to them.
            For<IFilesSdkDownloader>().Use<FilesSdkDownloader>();
            For<IFilesSdkUploader>().Use<FilesSdkUploader>();
            For<IScheduler>().Use(Scheduler.Default).Transient();
        }
    }
}
