// Runs the Files API stand-in on 127.0.0.1 until stopped.
// Usage: FilesApiServer [--port N] [--folder PATH] [--client-id ID] [--client-secret SECRET]
namespace FilesApiServer;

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
            Console.WriteLine("FilesApiServer [--port N] [--folder PATH] [--client-id ID] [--client-secret SECRET]");
            return 0;
        }

        var folder = Arg("--folder", Path.Combine(Path.GetTempPath(), "FilesApiServer"));
        await using var server = new FilesApiServer(folder, Arg("--client-id", "files-sdk"), Arg("--client-secret", "files-sdk-secret"), int.Parse(Arg("--port", "5080")));
        await server.StartAsync();
        Console.WriteLine($"Files API, authority and CDN at {server.BaseAddress}; bucket '{FilesApiServer.BucketName}' at {server.BaseAddress} (AWS_ENDPOINT_URL_S3); files in {folder}");
        await server.WaitForShutdownAsync();
        return 0;
    }
}
