using System.IO;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace VELNONOR.Chassis.Core.Configuration
{
    public static class ConfigurationExtensions
    {
        /// <summary>
        /// Registers T as options bound from the section named after the type's short name.
        /// </summary>
        public static IServiceCollection AddConfigurationOfT<T>(this IServiceCollection services, IConfiguration configuration) where T : class
        {
            return services.Configure<T>(c => { configuration.GetSection(typeof(T).Name).Bind(c); });
        }

        /// <summary>
        /// Binds the section named after the type's short name into a new T; a missing section
        /// leaves the defaults.
        /// </summary>
        public static T BindConfig<T>(this IConfiguration configuration) where T : class, new()
        {
            var config = new T();
            configuration.GetSection(typeof(T).Name).Bind(config);
            return config;
        }

        /// <summary>
        /// The usual layering of a service: appsettings.json, then appsettings.{Environment}.json,
        /// both optional and read from the content root, then environment variables over both.
        /// </summary>
        public static IConfigurationBuilder AddDefaultKubernetesConfigurations(this IConfigurationBuilder builder, IHostEnvironment hostEnvironment)
        {
            var basePath = hostEnvironment?.ContentRootPath ?? Directory.GetCurrentDirectory();
            builder.SetBasePath(basePath)
                .AddJsonFile("appsettings.json", optional: true, reloadOnChange: false);

            if (!string.IsNullOrEmpty(hostEnvironment?.EnvironmentName))
                builder.AddJsonFile($"appsettings.{hostEnvironment.EnvironmentName}.json", optional: true, reloadOnChange: false);

            return builder.AddEnvironmentVariables();
        }
    }
}
