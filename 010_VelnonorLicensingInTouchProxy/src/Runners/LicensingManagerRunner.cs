/*
 * Makes sure the Licensing Manager is installed and running. The constructor builds a gRPC client,
 * gets the manager instance and fixes the client id and assembly version. Run checks the install
 * path, then calls EnsureIsRunning with a 30-second timeout and CheckIfManagerIsRunning as the
 * probe. The probe calls IsManagerRunning with version and client-id headers, and the outcome
 * selects Ok or LicensingManagerNotStarted.
 */
using Velnonor.Licensing.Communications;
using Velnonor.Licensing.InTouchUtilities;
using Velnonor.Licensing.Logging;
using Velnonor.Licensing.Service.Library.Server;
using static Velnonor.Licensing.Service.Library.Server.LicensingAPI;
using Grpc.Core;
using System;
using ILicensingManager = Velnonor.Licensing.InTouchUtilities.ILicensingManager;

namespace Velnonor.Licensing.InTouchProxy.Runners;

/// <summary>
/// Licensing Manager runner.
/// </summary>
internal class LicensingManagerRunner : IRunner
{
    private readonly LicensingAPIClient _client;
    private readonly Velnonor.Licensing.InTouchUtilities.ILicensingManager _licensingManager;
    private readonly TimeSpan _managerStartTimeout = TimeSpan.FromSeconds(30);

    private readonly string _clientId;
    private readonly string _version;
    /// <summary>
    /// Builds a new header set on each access from fields set in the constructor.
    /// </summary>
    private Metadata Metadata
    {
        get
        {
            var metadata = new Metadata();
            metadata.Add("velnonor-api-version", _version);
            metadata.Add("velnonor-client-id", _clientId);
            return metadata;
        }
    }


    /// <summary>
    /// Constructor.
    /// </summary>
    public LicensingManagerRunner(Options options)
    {
        Log.For(this).Debug("ClientId received {clientId}", options.ClientId);
        // The parse result is ignored, so a missing or malformed id is sent as the default Guid
        // text rather than rejected.
        Guid.TryParse(options.ClientId, out Guid clientId);
        _clientId = $"{clientId}";

        Log.For(this).Debug("ClientId = {clientId}", _clientId);

        var channel = ChannelFactory.CreateClientChannel();
        _client = new LicensingAPIClient(channel);
        _licensingManager = LicensingManager.GetInstance();

        // Falls back to an empty version header when the assembly has no version.
        _version = typeof(LicensingManagerRunner).Assembly?.GetName()?.Version?.ToString() ?? string.Empty;
        Log.For(this).Debug("Version = {version}", _version);
    }

    /// <summary>
    /// Run.
    /// </summary>
    /// <returns>Execution result.</returns>
    public ReturnValues Run()
    {
        Log.For(this).Debug("Licensing Manager check started");

        // With no install path there is nothing to start, so this is reported before any start
        // attempt.
        if (string.IsNullOrEmpty(_licensingManager.GetPath()))
        {
            Log.For(this).Warning("Licensing Manager installation not found");
            return ReturnValues.LicensingManagerNotInstalled;
        }

        var result = _licensingManager.EnsureIsRunning(_managerStartTimeout, CheckIfManagerIsRunning);
        Log.For(this).Information("Was Licensing Manager started? [{result}]", result);

        return result
            ? ReturnValues.Ok
            : ReturnValues.LicensingManagerNotStarted;
    }

    private bool CheckIfManagerIsRunning(TimeSpan timeout)
    {
        try
        {
            // The timeout becomes an absolute UTC deadline, e.g. 5 seconds gives now plus 5
            // seconds.
            var deadline = DateTime.UtcNow + timeout;
            var response = _client.IsManagerRunning(new IsManagerRunningRequest(), Metadata, deadline);
            return response.IsConnectedToService;
        }
        catch (RpcException e)
        {
            // Any RPC failure, including an exceeded deadline, is logged and treated as not
            // running.
            Log.For(this).Error(e, string.Empty);
        }

        return false;
    }
}
