using Microsoft.Extensions.Configuration;

namespace InTouch.Configurations;

/// <summary>
/// Base of the settings classes: reads the "AppSettings" section of the appsettings.json beside
/// the program; a missing key reads as null.
/// </summary>
public class ConfigurationsProvider
{
    private static readonly Lazy<IConfiguration> Settings = new(() =>
        new ConfigurationBuilder()
            .SetBasePath(AppContext.BaseDirectory)
            .AddJsonFile("appsettings.json", optional: true)
            .Build()
            .GetSection("AppSettings"));

    protected IConfiguration AppSettings => Settings.Value;
}
