/*
 * Hosted service that logs which environment name is in effect when the host starts, then
 * completes at once with no further background work.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace InTouch.Service {

  internal class BootHostedService : BackgroundService {

    private readonly ILogger _logger;

    public BootHostedService(ILogger<BootHostedService> logger) {
      _logger = logger;
    }

    protected override Task ExecuteAsync(CancellationToken stoppingToken) {
      // A non-blank DOTNET_ENVIRONMENT wins; otherwise ASPNETCORE_ENVIRONMENT is used, which may
      // be null and then logs as empty quotes.
      var environment = string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT"))
        ? Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT")
        : Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT");
      _logger.LogInformation($"Current environment: '{environment}'");
      return Task.CompletedTask;
    }

  }

}
