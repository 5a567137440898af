/*
 * Binds configuration sections to option classes, using each class's simple type name as the
 * section key. AddConfigurationOfT registers deferred options binding, AddConfigurationByType
 * reaches it through reflection when the type is only known at runtime, and BindConfig builds and
 * fills an instance immediately.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace InTouch.DataServicesV2.Api.Sdk.Configurations.Extensions;

public static class ConfigurationsExtensions
{
    public static IServiceCollection AddConfigurationOfT<T>(this IServiceCollection services,
        IConfiguration configuration) where T : class
    {
        // The section is read only when the options are first resolved; a missing section leaves
        // the instance's default values.
        return services.Configure<T>(
            c => { configuration.GetSection(typeof(T).Name).Bind(c); });
    }

    public static IServiceCollection AddConfigurationByType(this IServiceCollection services,
        IConfiguration configuration, System.Type config)
    {
        // Invoke gets a null target because the method is static; if GetMethod returns null, the
        // null-conditional calls skip registration without error.
        var genericAddConfig = typeof(ConfigurationsExtensions).GetMethod(nameof(AddConfigurationOfT))
            ?.MakeGenericMethod(config);
        genericAddConfig?.Invoke(null, new object[] { services, configuration });

        return services;
    }

    public static T BindConfig<T>(this IConfiguration configuration) where T : class, new()
    {
        var config = new T();
        var key = typeof(T).Name;
        configuration.GetSection(key).Bind(config);
        return config;
    }
}
