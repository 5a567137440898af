// Stand-in for the licensing service: serves LicensingAPI and LicensingAppToServerAPI on the address
// the licensing clients read (ChannelFactory.ServiceAddress, setting VELNONOR_LICENSING_SERVICE_ADDRESS,
// loopback by default) until Ctrl+C, or for the given number of seconds.
using Grpc.Core;
using LicensingService;
using Velnonor.Licensing.Communications;
using Velnonor.Licensing.Service.Library.AppToServer;
using Velnonor.Licensing.Service.Library.Server;

var address = ChannelFactory.ServiceAddress;
var separator = address.LastIndexOf(':');
var host = address[..separator];
var port = int.Parse(address[(separator + 1)..]);

var service = new StandInLicensingService();
var server = new Server
{
    Services =
    {
        LicensingAPI.BindService(new StandInLicensingService.ServerApi(service)),
        LicensingAppToServerAPI.BindService(new StandInLicensingService.AppToServerApi(service)),
    },
    Ports = { new ServerPort(host, port, ServerCredentials.Insecure) }
};
server.Start();
Console.WriteLine($"Licensing service stand-in listening on {address} (no licence available)");

using var stop = new CancellationTokenSource();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Cancel(); };
if (args.Length > 0 && int.TryParse(args[0], out var seconds))
{
    stop.CancelAfter(TimeSpan.FromSeconds(seconds));
}

try
{
    await Task.Delay(Timeout.Infinite, stop.Token);
}
catch (OperationCanceledException)
{
}

await server.ShutdownAsync();
