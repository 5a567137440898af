using GarviTor.General.JsonUtilities;
using GarviTor.General.Logging;
using GarviTor.General.ProcessHandling;
using Xunit;

namespace GarviTor.Core.Tests;

[CollectionDefinition("Console", DisableParallelization = true)]
public class ConsoleCollection { }

public class JsonFileIOTests : IDisposable
{
    public class Contents
    {
        public string Name { get; set; } = "";
        public double Value { get; set; }
    }

    private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "GarviTorCoreTests_" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(m_Folder)) Directory.Delete(m_Folder, true);
    }

    [Fact]
    public void WritesIntoNewFolderAndReadsBackRoundedThroughConverter()
    {
        string path = Path.Combine(m_Folder, "sub", "file.json");

        Assert.True(JsonFileIO<Contents>.WriteToFile(path, new Contents { Name = "a", Value = 1.23456789 }, "test",
            new List<Newtonsoft.Json.JsonConverter> { new DoubleJsonConverter(3) }, out string error), error);

        var read = JsonFileIO<Contents>.ReadFromFile(path, "test", out error);
        Assert.NotNull(read);
        Assert.Equal("a", read.Name);
        Assert.Equal(1.235, read.Value);
    }

    [Fact]
    public void MissingAndMalformedFilesGiveNullAndTheReason()
    {
        Assert.Null(JsonFileIO<Contents>.ReadFromFile(Path.Combine(m_Folder, "none.json"), "launcher", out string error));
        Assert.Contains("launcher file", error);
        Assert.Contains("does not exist", error);

        Directory.CreateDirectory(m_Folder);
        string bad = Path.Combine(m_Folder, "bad.json");
        File.WriteAllText(bad, "{ \"Name\": ");
        Assert.Null(JsonFileIO<Contents>.ReadFromFile(bad, "launcher", out error));
        Assert.StartsWith("Failed to read the launcher file", error);
    }
}

public class RunProcessTests
{
    [Fact]
    public void ReportsExitCodeAndOutputOfTheProgram()
    {
        var lines = new List<string>();

        Assert.True(RunProcess.CreateAndRunProcess("/bin/sh", "-c \"echo one; echo two\"", lines.Add, out int exitCode));
        Assert.Equal(0, exitCode);
        Assert.Equal(new[] { "one", "two" }, lines);

        Assert.False(RunProcess.CreateAndRunProcess("/bin/sh", "-c \"exit 3\"", out exitCode));
        Assert.Equal(3, exitCode);
    }

    [Fact]
    public void ProgramThatCannotStartFailsWithExitCodeZeroAndIsReported()
    {
        var messages = new List<string>();
        int exitCode = 0;

        Assert.False(RunProcess.CreateAndRunProcess("/no/such/program", "", null, null, messages.Add, ref exitCode));
        Assert.Equal(0, exitCode);
        Assert.Single(messages);
        Assert.Contains("/no/such/program", messages[0]);
    }
}

[Collection("Console")]
public class LoggerTests
{
    [Fact]
    public void ErrorsGoToStandardErrorAndWarningsAreMarked()
    {
        var oldOut = Console.Out;
        var oldErr = Console.Error;
        var outWriter = new StringWriter();
        var errWriter = new StringWriter();
        Console.SetOut(outWriter);
        Console.SetError(errWriter);
        try
        {
            var logger = new Logger("test");
            Action<string> info = logger.Info;
            info("progress");
            logger.Warning("careful");
            logger.Error("failed");
        }
        finally
        {
            Console.SetOut(oldOut);
            Console.SetError(oldErr);
        }

        Assert.Equal($"progress{Environment.NewLine}[Warning] careful{Environment.NewLine}", outWriter.ToString());
        Assert.Equal($"[Error] failed{Environment.NewLine}", errWriter.ToString());
    }
}
