/*
 * Wires the SDK into a StructureMap container, either one the caller owns or a new one bridged
 * into a Microsoft service collection. Both paths go through AttachSdk, which builds configuration
 * from a host environment and registers it. It then populates the container with the files API
 * client and the authenticated CDN HttpClient, adds the SDK registry and attaches the flow runtime
 * for the SDK's assembly.
 */
using System;
using System.IO;
using System.Linq;
using Files.Api.Sdk.DependencyInjection;
using Files.Sdk.HttpHandlers;
using Flow.Reactive.StructureMap;
using VELNONOR.Chassis.Core.Configuration;
using Flow.Reactive;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Hosting.Internal;
using StructureMap;


namespace Files.Sdk.Installation
{
    public static class InstallationExtensions
    {
        public static IContainer InstallFilesSdk(this IContainer container)
        {
            // The as cast means only a concrete StructureMap Container is supported here.
            return AttachSdk((container as Container));
        }

        public static IServiceCollection InstallFilesSdk(this IServiceCollection services)
        {
            var container = new Container();
            AttachSdk(container, services);
            
            // The collection forwards only IFlow, the downloader and the uploader to the
            // container; other SDK services are resolved through the container itself.
            services.AddSingleton((IContainer)container);
            services.AddSingleton<IFlow>(sp => sp.GetService<IContainer>().GetInstance<IFlow>());
            services.AddTransient<Public.IFilesSdkDownloader>(sp => sp.GetService<IContainer>().GetInstance<Public.IFilesSdkDownloader>());
            services.AddTransient<Public.IFilesSdkUploader>(sp => sp.GetService<IContainer>().GetInstance<Public.IFilesSdkUploader>());

            return services;
        }

        internal static IContainer AttachSdk(this Container container, IServiceCollection services = null)
        {
            container.Configure(cfg =>
            {
                var configurationRoot = AttachConfigurations(LoadHostEnvironment(services));

                cfg.For<IConfiguration>().Use(configurationRoot).Singleton();
                var serviceCollection = new ServiceCollection();
                serviceCollection.AddFilesApiSdk(configurationRoot);
                // Handlers run in registration order, so the authorization handler wraps the retry
                // handler: server errors are retried with the same token, while 401 and 403
                // responses reach the authorization handler's own retry.
                serviceCollection.AddHttpClient("CdnAuthenticated").AddHttpMessageHandler<CdnAuthorizationMessageHandler>().AddHttpMessageHandler<CdnRetryMessageHandler>();

                cfg.Populate(serviceCollection);
                cfg.AddRegistry<FilesSdkRegistry>();
            });

            return container.AttachFlow(new[] { ("Files.Sdk.Flow", typeof(FilesSdkRegistry).Assembly) });
        }
        
        private static IHostEnvironment LoadHostEnvironment(IServiceCollection services = null)
        {
            IHostEnvironment hostEnv;

            // A host environment registered by the caller is read by building a temporary provider
            // from the collection.
            if (services?.Any(d => d.ServiceType == typeof(IHostEnvironment)) == true)
            {
                hostEnv = services.BuildServiceProvider().GetService<IHostEnvironment>();
            }
            else
            {
                // The environment name is looked up in this order: a machine-level override
                // variable, then ASPNETCORE_ENVIRONMENT, then DOTNET_ENVIRONMENT. The content root
                // is the folder of the SDK assembly.
                var environment = Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT_OVERRIDE_USER_BY_MACHINE", EnvironmentVariableTarget.Machine) ?? Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT") ?? Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT");
                hostEnv = new HostingEnvironment {EnvironmentName = environment};
                var currentDirectory = new FileInfo(typeof(InstallationExtensions).Assembly.Location);
                hostEnv.ContentRootPath = currentDirectory.Directory?.FullName;
            }

            return hostEnv;
        }
        
        private static IConfigurationRoot AttachConfigurations(IHostEnvironment hostEnvironment) =>
            new ConfigurationBuilder().AddDefaultKubernetesConfigurations(hostEnvironment).Build();
    }
}
