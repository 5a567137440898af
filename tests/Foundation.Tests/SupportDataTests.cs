/*
 * Tests the support-data log-folder lookup and zip generation against a private temporary folder.
 * Each test instance gets its own root folder and registry file name, and Dispose deletes the
 * root. WriteRegistry must run before a service is resolved so that the repository finds the JSON
 * registry already on disk. LogsServices registers the Logs assembly's installers, then a
 * configuration that points the registry at the temporary folder. Tests resolve services from a
 * provider that is checked when built. The zip test adds the generator services itself and records
 * each progress stage through a progress reporter that calls back synchronously.
 */
using Ionic.Zip;
using Microsoft.Extensions.DependencyInjection;
using VELNONOR.AppDiagnostics.SupportData.Files.FileSupport;
using VELNONOR.AppDiagnostics.SupportData.Files.Model;
using VELNONOR.AppDiagnostics.SupportData.Files.Services;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Installers.Extensions;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Model;
using VELNONOR.AppDiagnostics.SupportData.Logs.DataContracts;
using VELNONOR.AppDiagnostics.SupportData.Logs.Providers;
using VELNONOR.AppDiagnostics.SupportData.Logs.Services;
using Xunit;

namespace Foundation.Tests
{
    public class SupportDataTests : IDisposable
    {
        // The registry file lives under %ProgramData% with a Windows ACL; here it is pointed at a temp folder.
        private sealed class TempConfigurations : IDataServicesConfigurations
        {
            public TempConfigurations(string path, string name)
            {
                RepositoryPath = path;
                RepositoryName = name;
            }

            public string AppName => "SupportDataLogs";
            public string RepositoryPath { get; }
            public string RepositoryName { get; }
        }

        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets a fresh root and no files
        /// are shared between tests.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "supportdata-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // A test that never wrote anything leaves no root folder, and without this check
            // Directory.Delete would throw DirectoryNotFoundException.
            if (Directory.Exists(_root))
            {
                Directory.Delete(_root, true);
            }
        }

        /// <summary>
        /// Unique per instance, like the root, so two registries never collide; the content is JSON
        /// despite the extension.
        /// </summary>
        private readonly string _registryName = "SupportDataLogs-" + Guid.NewGuid().ToString("N") + ".db";

        // Writing the registry first sets a Windows ACL on its folder, so here the registry file is
        // written beforehand, in the JSON form the repository reads.
        private void WriteRegistry(string applicationCode, string logFolderPath)
        {
            Directory.CreateDirectory(Path.Combine(_root, "registry"));
            // The registry is a one-element JSON array that maps one application code to one
            // folder path.
            File.WriteAllText(Path.Combine(_root, "registry", _registryName),
                "[ { \"ApplicationCode\": \"" + applicationCode + "\", \"LogFolderPath\": \"" + logFolderPath + "\" } ]");
        }

        private ServiceCollection LogsServices()
        {
            // As LogsFolderInfoApi.Instance() joins them: the installers of the Logs assembly.
            var services = new ServiceCollection();
            services.InstallServicesInAssembly(typeof(VELNONOR.AppDiagnostics.SupportData.Logs.Installers.ServicesInstaller).Assembly);
            // Registered after the installers: when a service type has several registrations,
            // Microsoft DI resolves a single instance from the last one, so this configuration
            // wins over any that the installers add.
            services.AddSingleton<IDataServicesConfigurations>(new TempConfigurations(Path.Combine(_root, "registry"), _registryName));
            return services;
        }

        [Fact]
        public void LogFolderInfoService_finds_a_registered_log_folder_by_application_code()
        {
            WriteRegistry("APP1", "/logs/one");
            // ValidateOnBuild makes BuildServiceProvider throw at once if any registered service
            // cannot be constructed from the registrations, instead of failing later at resolve
            // time.
            using var provider = LogsServices().BuildServiceProvider(new ServiceProviderOptions { ValidateOnBuild = true });
            var service = provider.GetRequiredService<ILogFolderInfoService>();

            var (status, info) = service.GetLogFolderPath("APP1");
            Assert.Equal(OperationResultStatus.Found, status);
            // The expected info has the code lower-cased and the "/logs" part upper-cased, so the
            // test requires the service to return those values, not an echo of the registry text;
            // the comparison relies on LogFolderInfo's value equality.
            Assert.Equal(new LogFolderInfo("app1", "/LOGS/one"), info);
            // An unregistered code returns only a failure status, which the test reads by its
            // tuple element name.
            Assert.Equal(OperationResultStatus.FailedApplicationCodeNotFound, service.GetLogFolderPath("APP2").operationResult);
        }

        [Fact]
        public void SupportDataFileGenerator_zips_the_registered_application_log_folder()
        {
            var logs = Path.Combine(_root, "applogs");
            Directory.CreateDirectory(logs);
            File.WriteAllText(Path.Combine(logs, "app.log"), "started\n");
            WriteRegistry("APP1", logs);
            // The msinfo32 and Windows event log sources of the Files installers run on Windows only;
            // the generator gets the zip service and the application-log source.
            var services = LogsServices();
            // Registered on top of the Logs services, so the generator can use the application-log
            // source that LogsServices already supplies.
            services.AddSingleton<IGenerateZipFiles, ZipGenerationService>();
            services.AddSingleton<ISupportDataFileGeneratorService, SupportDataFileGeneratorService>();
            using var provider = services.BuildServiceProvider(new ServiceProviderOptions { ValidateOnBuild = true });
            var generator = provider.GetRequiredService<ISupportDataFileGeneratorService>();
            var stages = new List<SessionOperationProgressInfo.SessionOperationCurrentStage>();

            // Arguments are the output folder, the base name "support", a GUID, today's date and
            // the codes to collect; the result path is the output folder plus "support.zip".
            var result = generator.GenerateSupportDataFile(
                new FileGenerationInfo(Path.Combine(_root, "out"), "support", Guid.NewGuid().ToString("N"), DateTime.Today, new[] { "APP1" }),
                CancellationToken.None,
                new SyncProgress(p => stages.Add(p.CurrentStage)));

            Assert.Equal(SessionOperationResult.OperationStatusResult.Completed, result.OperationStatus);
            Assert.Equal(Path.Combine(_root, "out", "support.zip"), result.GeneratedReportFilePath);
            using (var zip = ZipFile.Read(result.GeneratedReportFilePath))
            {
                // Zip entry names use forward slashes, and the log sits under a folder named by
                // the application code.
                Assert.Contains(zip.EntryFileNames, name => name.EndsWith("APP1/app.log"));
            }

            Assert.Equal(SessionOperationProgressInfo.SessionOperationCurrentStage.Completing, stages.Last());
        }

        [Fact]
        public void Process_executors_are_made_for_a_collection_cancelled_before_it_runs()
        {
            var configuration = new VELNONOR.AppDiagnostics.SupportData.Files.ProcessExecutors.ProcessConfiguration(
                "msinfo32", "/nfo out.nfo", Path.Combine(_root, "out.nfo"), new CancellationToken(true));
            var factory = new VELNONOR.AppDiagnostics.SupportData.Files.ProcessExecutors.WrappingExecutorFactory();

            // The test passes if making and disposing both executor kinds throws nothing.
            factory.GetExecutorFor(configuration, VELNONOR.AppDiagnostics.SupportData.Files.ProcessExecutors.ExecutorType.Basic).Dispose();
            factory.GetExecutorFor(configuration, VELNONOR.AppDiagnostics.SupportData.Files.ProcessExecutors.ExecutorType.OutputRedirecting).Dispose();
        }

        /// <summary>
        /// An IProgress that calls the given action on the reporting thread at once.
        /// </summary>
        private sealed class SyncProgress : IProgress<SessionOperationProgressInfo>
        {
            private readonly Action<SessionOperationProgressInfo> _report;
            public SyncProgress(Action<SessionOperationProgressInfo> report) => _report = report;
            public void Report(SessionOperationProgressInfo value) => _report(value);
        }
    }
}
