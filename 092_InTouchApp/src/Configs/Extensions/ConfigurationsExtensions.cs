/*
 * Binds configuration sections named after a class's simple type name onto that class. It can
 * register them as options, by generic type or by a Type known only at runtime, or create a
 * standalone instance.
 */
using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace InTouch.App.Configs.Extensions;

public static class ConfigurationsExtensions
{
    public static IServiceCollection AddConfigurationOfT<T>(
        this IServiceCollection services, IConfiguration configuration) where T : class =>
        services.Configure<T>(c =>
        {
            var section = configuration.GetSection(typeof(T).Name);
            section.Bind(c);
        });

    public static IServiceCollection AddConfigurationByType(
        this IServiceCollection services, IConfiguration configuration, Type config)
    {
        // Reflection lets a runtime Type reach the generic registration. For a static method the
        // first Invoke argument is ignored, and services is returned either way.
        typeof(ConfigurationsExtensions).GetMethod("AddConfigurationOfT")
            ?.MakeGenericMethod(config)
            .Invoke(services, new object[] { services, configuration });

        return services;
    }

    public static T BindConfig<T>(this IConfiguration configuration) where T : class, new()
    {
        var config = new T();
        var name = typeof(T).Name;
        configuration.GetSection(name).Bind(config);

        return config;
    }
}
