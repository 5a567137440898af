// One short example per library, each called as its callers call it.
using Files.Api.Contracts.V1.FileContexts.Commands.CreateFileContext;
using Files.Api.Contracts.V1.Files.Queries.GetFilesDifferential;
using Files.Api.Sdk;
using Files.Sdk.Domain;
using Files.Sdk.Flow.Commands;
using Files.Sdk.Installation;
using Files.Sdk.Public;
using GarroDex;
using Microsoft.Extensions.DependencyInjection;
using PointsLib.FileTypes;
using PointsLib.Maths;
using StructureMap;
using VELNONOR.AppDiagnostics.SupportData.Api.Services;
using VELNONOR.AppDiagnostics.SupportData.Files.Model;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Model;

switch (args.FirstOrDefault())
{
    case "files" when args.Length == 3:
    {
        // files <file> <downloadFolder>: the Files SDK against the Files API its FilesSdkCredentials__* settings name.
        var provider = new ServiceCollection().InstallFilesSdk().BuildServiceProvider();
        var client = provider.GetRequiredService<IContainer>().GetInstance<IFilesSdkClient>();
        var context = Guid.NewGuid();
        Console.WriteLine($"context {context}: {(await client.FilesContext.CreateAsync(new CreateFileContextCommandApi { Id = context, Name = "examples" })).StatusCode}");
        await provider.GetRequiredService<IFilesSdkUploader>().UploadAsync(new UploadCommand(new[] { new UploadFile(Path.GetFullPath(args[1]), "examples", Path.GetExtension(args[1]), "1") }, context), CancellationToken.None);
        var listed = (await client.FilesContext.GetDifferentialAsync(context, new GetFilesDifferentialQueryApi())).Content;
        foreach (var file in listed)
            Console.WriteLine($"listed {file.RelativePath}/{file.Name} {file.SizeInBytes} bytes, hash {file.Hash}");
        await provider.GetRequiredService<IFilesSdkDownloader>().DownloadAsync(new DownloadByHashCommand(listed.Select(f => f.Hash).ToList(), context, Path.GetFullPath(args[2]), null), CancellationToken.None);
        foreach (var file in Directory.GetFiles(args[2]))
            Console.WriteLine($"downloaded {file} ({new FileInfo(file).Length} bytes)");
        return 0;
    }
    case "points" when args.Length == 2:
    {
        // points <file.las>: PointsLib reads the cloud, its plane is fitted with MathsLib's decomposition.
        // The program names itself first: PointsLib logs under that name.
        Utilities.ProductTerminologies.CompanyShortName = "VELNONOR";
        Utilities.ProductTerminologies.SoftwareName = "LibraryExamples";
        if (!PointFileReader.TryReadI3DCoordinate(args[1], out var points, out var error))
        {
            Console.WriteLine(error);
            return 1;
        }
        Console.WriteLine($"{points.Count} points, x {points.MinX}..{points.MaxX}, y {points.MinY}..{points.MaxY}, z {points.MinZ}..{points.MaxZ}");
        var plane = PlaneFitting.FitPlaneToPoints(points);
        Console.WriteLine($"plane through ({plane.PointOnPlane.X:0.####}, {plane.PointOnPlane.Y:0.####}, {plane.PointOnPlane.Z:0.####}), normal ({plane.Normal.X:0.####}, {plane.Normal.Y:0.####}, {plane.Normal.Z:0.####})");
        return 0;
    }
    case "arm" when args.Length == 2:
    {
        // arm <serial>: the driver wrapper connects to the driver, lists the arms and looks the serial up.
        var manager = new GarroDexInterfaceFactory().CreateIGarroDexManager();
        Console.WriteLine($"connect: {manager.Connect()}");
        Console.WriteLine($"arms: {manager.GetGarroDexCount()} [{string.Join(", ", manager.GetGarroDexSerialNumbers().Select(a => $"{a.Item1} ({a.Item2})"))}]");
        Console.WriteLine(manager.GetGarroDex(args[1]) is { } arm ? $"arm {arm.SerialNumber} connected" : $"arm {args[1]}: not connected");
        return 0;
    }
    case "supportdata" when args.Length == 3:
    {
        // supportdata <logFolder> <outFolder>: registers the log folder and collects it into <outFolder>/support.zip.
        // The collection also runs msinfo32 and reads the Windows event logs, so off Windows it ends Faulted.
        var api = LogsFolderInfoApi.Instance();
        Console.WriteLine($"registered: {api.RegisterLogFolderPath("LibraryExamples", Path.GetFullPath(args[1]))}");
        var result = api.GenerateSupportDataFile(new FileGenerationInfo(Path.GetFullPath(args[2]), "support", Guid.NewGuid().ToString("N"), DateTime.Today, new[] { "LibraryExamples" }), CancellationToken.None);
        Console.WriteLine($"{result.OperationStatus}: {result.GeneratedReportFilePath}");
        return result.OperationStatus == SessionOperationResult.OperationStatusResult.Completed ? 0 : 1;
    }
    default:
        Console.WriteLine("files <file> <downloadFolder> | points <file.las> | arm <serial> | supportdata <logFolder> <outFolder>");
        return 1;
}
