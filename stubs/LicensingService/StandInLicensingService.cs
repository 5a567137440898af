// Stand-in for the licensing service (the Windows service "licensing.service" that reads the licence
// dongle). No dongle and no licence is here: it always answers that no licence is found. It keeps
// track of the Licensing Manager that connects to it, as the service does.
using Grpc.Core;
using Velnonor.Licensing.Service.Library.AppToServer;
using Velnonor.Licensing.Service.Library.Server;

namespace LicensingService;

internal class StandInLicensingService
{
    /// <summary>
    /// A manager that sent nothing for this long counts as gone.
    /// </summary>
    private static readonly TimeSpan ManagerTimeout = TimeSpan.FromSeconds(15);

    private readonly object _lock = new();
    private DateTime? _lastManagerContact;

    internal bool IsManagerConnected
    {
        get
        {
            lock (_lock)
            {
                return _lastManagerContact is { } last && DateTime.UtcNow - last < ManagerTimeout;
            }
        }
    }

    private void ManagerContact(bool connected)
    {
        lock (_lock)
        {
            _lastManagerContact = connected ? DateTime.UtcNow : null;
        }
    }

    /// <summary>
    /// Calls of the InTouch proxy.
    /// </summary>
    internal class ServerApi(StandInLicensingService service) : LicensingAPI.LicensingAPIBase
    {
        public override Task<IsManagerRunningReply> IsManagerRunning(IsManagerRunningRequest request, ServerCallContext context)
        {
            var connected = service.IsManagerConnected;
            Console.WriteLine($"IsManagerRunning from client {context.RequestHeaders.GetValue("velnonor-client-id")}: {connected}");
            return Task.FromResult(new IsManagerRunningReply { IsConnectedToService = connected });
        }
    }

    /// <summary>
    /// Calls of the Licensing Manager.
    /// </summary>
    internal class AppToServerApi(StandInLicensingService service) : LicensingAppToServerAPI.LicensingAppToServerAPIBase
    {
        public override Task<InitializeReply> Initialize(InitializeRequest request, ServerCallContext context)
        {
            service.ManagerContact(true);
            return Task.FromResult(new InitializeReply { Status = true });
        }

        public override Task<HeartBeatReply> HeartBeat(HeartBeatRequest request, ServerCallContext context)
        {
            service.ManagerContact(true);
            return Task.FromResult(new HeartBeatReply { Status = true });
        }

        public override Task<ServerRunningStateReply> ServerRunningState(ServerRunningStateRequest request, ServerCallContext context)
        {
            // The service runs; its licence list is read (and empty: no dongle, no licence).
            return Task.FromResult(new ServerRunningStateReply { Success = true, AreLicensesInitialized = true });
        }

        public override Task<GetLicensesListReply> GetLicensesList(GetLicensesListRequest request, ServerCallContext context)
        {
            Console.WriteLine("GetLicensesList: no licence found");
            return Task.FromResult(new GetLicensesListReply { AreLicensesInitialized = true });
        }

        public override Task<UpdateLicencesReply> UpdateLicences(UpdateLicencesRequest request, ServerCallContext context)
        {
            // Nothing to update: none of the given containers is known here.
            Console.WriteLine($"UpdateLicences for {request.LicenseContainers.Count} container(s): no licence found");
            return Task.FromResult(new UpdateLicencesReply());
        }

        public override Task<ShutdownReply> Shutdown(ShutdownRequest request, ServerCallContext context)
        {
            service.ManagerContact(false);
            return Task.FromResult(new ShutdownReply());
        }
    }
}
