// Runs the Data Services stand-in on 127.0.0.1 until stopped.
// Usage: DataServicesServer [--port N] [--folder PATH] [--client-id ID] [--client-secret SECRET]
namespace DataServicesServer;

public static class Program
{
    public static async Task<int> Main(string[] args)
    {
        string Arg(string name, string fallback)
        {
            var i = Array.IndexOf(args, name);
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
        }

        if (args.Contains("--help"))
        {
            Console.WriteLine("DataServicesServer [--port N] [--folder PATH] [--client-id ID] [--client-secret SECRET]");
            Console.WriteLine("  folder: manifests/<app>/<channel>/<version>.json, files/<hash>, licenses.json");
            return 0;
        }

        var folder = Arg("--folder", Path.Combine(Path.GetTempPath(), "DataServicesServer"));
        await using var server = new DataServicesServer(folder, Arg("--client-id", "data-services-sdk"),
            Arg("--client-secret", "data-services-sdk-secret"), int.Parse(Arg("--port", "5090")));
        await server.StartAsync();
        Console.WriteLine($"Data Services API, authority and CDN at {server.BaseAddress}; manifests and files in {folder}");
        await server.WaitForShutdownAsync();
        return 0;
    }
}
