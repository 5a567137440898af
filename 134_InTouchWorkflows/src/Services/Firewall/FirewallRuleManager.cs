/*
 * Removes an app's Windows firewall rules and can replace them with new allow rules built from a
 * list of rule definitions. Rules belong to an app when their name matches
 * FirewallRule.ApplicationRegex for that app. Both public methods hold one shared semaphore, so
 * within one instance a removal and a creation never interleave. Each definition becomes a port
 * rule or an application rule, and CreateRule then sets its ports, direction and enabled state
 * before adding it. A failure on one definition is logged and rethrown, which stops the rest of
 * the list, and rules added before the failure stay in the firewall.
 */
using InTouch.Conventions;
using InTouch.Conventions.Extensions;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.FilesManagement.Services.FileSystem;
using InTouch.Logging;

using WindowsFirewallHelper;
using InTouch.Workflows.MediatR.CommandHandlers.Staging;
using InTouch.Workflows.MediatR.CommandHandlers.Uninstall;
using Direction = InTouch.DataServicesV2.Api.Contracts.V1.Firewall.FirewallRuleDirectionType;

using Velnonor.Logging;

namespace InTouch.Workflows.Services.Firewall;

internal class FirewallRuleManager : IFirewallRuleManager
{
  private readonly ILogger _logger;
  private readonly IFileSystemController _fileSystemController;
  /// <summary>
  /// Single-slot gate shared by both public methods; a cancelled wait throws before any rule is
  /// touched.
  /// </summary>
  private readonly SemaphoreSlim _semaphore = new(1, 1);

  public FirewallRuleManager(ILogger logger, IFileSystemController fileSystemController)
  {
    _logger = logger;
    _fileSystemController = fileSystemController;
  }

  public async Task EraseFirewallRulesByAppAsync(string app, CancellationToken cancellationToken)
  {
    await _semaphore.WaitAsync(cancellationToken);
    try
    {
      // ToList collects the matches first, so the firewall's rule collection is not changed while
      // it is still being enumerated.
      FirewallManager.Instance.Rules
        .Select(firewallRule => new
        {
          firewallRule,
          hasFilter = FirewallRule.ApplicationRegex(app).IsMatch(firewallRule.Name)
        })
        .Where(filter => filter.hasFilter).ToList()
        .ForEach(filter =>
        {
          FirewallManager.Instance.Rules.Remove(filter.firewallRule);
          LogFormatters.LogService(_logger, "Removed rule " + filter.firewallRule.Name,
            nameof(RemoveFirewallRulesCommandHandler));
        });
    }
    finally
    {
      _semaphore.Release();
    }
  }

  public async Task CreateFirewallRulesByAppAsync(
    string appName,
    string version,
    List<FirewallRule> firewallRules,
    CancellationToken cancellationToken)
  {
    await _semaphore.WaitAsync(cancellationToken);
    try
    {
      // Same removal as in EraseFirewallRulesByAppAsync, so the new list replaces the app's rules;
      // an empty list leaves the app with none.
      FirewallManager.Instance.Rules
        .Select(firewallRule => new
        {
          firewallRule,
          hasFilter = FirewallRule.ApplicationRegex(appName).IsMatch(firewallRule.Name)
        })
        .Where(filter => filter.hasFilter).ToList()
        .ForEach(filter =>
        {
          FirewallManager.Instance.Rules.Remove(filter.firewallRule);
          LogFormatters.LogService(_logger, "Removed rule " + filter.firewallRule.Name,
            nameof(UpdateFirewallRulesCommandHandler));
        });

      firewallRules.ForEach(rule =>
      {
        var ruleFullName = rule.FullName(appName);

        // "*" means no executable, so a port rule is made; any other value is a path relative to
        // the app version's repository folder.
        if (rule.File == "*")
        {
          CreateRule(rule,
            () => FirewallManager.Instance.CreatePortRule(
              Mappings.Profiles(rule.Profile),
              ruleFullName,
              FirewallAction.Allow,
              (ushort)rule.Port,
              Mappings.Protocols[rule.Protocol]));
        }
        else
        {
          CreateRule(rule, () =>
          {
            var filePath = Path.Combine(
              InTouchEnvironment.AppVersionRepositoryFolder(appName, version), rule.File);
            // Thrown inside the delegate, so CreateRule logs it with the rule name and rethrows
            // it.
            if (!_fileSystemController.FileExists(filePath))
            {
              throw new IOException("Firewall Rule " + ruleFullName + 
                " creation was aborted, because file path not found " + filePath);
            }

            return FirewallManager.Instance.CreateApplicationRule(
              Mappings.Profiles(rule.Profile),
              ruleFullName,
              FirewallAction.Allow,
              filePath,
              Mappings.Protocols[rule.Protocol]);
          });
        }
      });
    }
    finally
    {
      _semaphore.Release();
    }
  }

  /// <summary>
  /// Port 0 opens all local ports, an inbound rule gets the port as its local port, and any other
  /// direction gets it as its remote port; for example, Port 443 outbound gives RemotePorts {443}.
  /// </summary>
  private void CreateRule(FirewallRule rule, Func<IRule> createRule)
  {
    IRule firewallRule;
    try
    {
      firewallRule = createRule();

      if (rule.Port == 0)
        firewallRule.LocalPortType = FirewallPortType.All;
      else if (rule.Direction == Direction.Inbound)
        firewallRule.LocalPorts = new[] { (ushort)rule.Port };
      else
        firewallRule.RemotePorts = new[] { (ushort)rule.Port };

      firewallRule.Direction = Mappings.Directions[rule.Direction];
      firewallRule.IsEnable = true;
    }
    catch (Exception ex)
    {
      LogFormatters.LogServiceError(_logger, "Failed to load rule " + rule.Name + " definitions",
        nameof(UpdateFirewallRulesCommandHandler), ex);
      throw;
    }

    // Outside the try, so a failure while adding is not logged as a failure to load the rule.
    FirewallManager.Instance.Rules.Add(firewallRule);
    LogFormatters.LogService(_logger, "Created rule " + firewallRule.Name, nameof(UpdateFirewallRulesCommandHandler));
  }
}
