using InTouch.Conventions;
using Velnonor.Licensing.InTouchProxy;
using Velnonor.Licensing.InTouchUtilities;
using Xunit;

namespace Velnonor.Licensing.Tests;

/// <summary>
/// The InTouch proxy (010) and the Licensing Manager helpers of 001 it runs through.
/// InTouch apps are installed under "&lt;Program Files&gt;/VELNONOR Technologies/&lt;app&gt;"; Program Files
/// is empty on Linux, so the folder is taken from the working directory here.
/// </summary>
[Collection("working directory")]
public sealed class InTouchProxyTests : IDisposable
{
    private readonly string _previousDirectory = Environment.CurrentDirectory;
    private readonly string _folder = Directory.CreateTempSubdirectory("intouch-").FullName;

    public InTouchProxyTests()
    {
        Environment.CurrentDirectory = _folder;

        // An InTouch installation leaves its global settings file; the configurations client sets
        // Windows access rights on it only when it has to create it.
        if (!File.Exists(InTouchEnvironment.GlobalSettingsPath))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(InTouchEnvironment.GlobalSettingsPath)!);
            File.WriteAllText(InTouchEnvironment.GlobalSettingsPath, "{}");
        }
    }

    public void Dispose()
    {
        Environment.CurrentDirectory = _previousDirectory;
        Directory.Delete(_folder, true);
    }

    [Fact]
    public void Manager_path_comes_from_the_configurations_client()
    {
        Assert.Equal(string.Empty, LicensingManager.GetInstance().GetPath());

        var installed = Directory.CreateDirectory(Path.Combine("VELNONOR Technologies", "Licensing Manager")).FullName;

        Assert.Equal(Path.Combine(installed, "Velnonor Licensing Manager.exe"), Path.GetFullPath(LicensingManager.GetInstance().GetPath()));
    }

    [Fact]
    public void Commands_map_to_their_exit_codes()
    {
        var runner = new Runner();

        Assert.Equal(ReturnValues.InvalidArguments, runner.Run(null!));
        Assert.Equal(ReturnValues.InvalidArguments, runner.Run(new Options { Command = " " }));
        Assert.Equal(ReturnValues.InvalidOperation, runner.Run(new Options { Command = "xx" }));
        Assert.Equal(ReturnValues.LicensingManagerNotInstalled, runner.Run(new Options { Command = "lm", ClientId = Guid.NewGuid().ToString() }));
    }

    [Fact]
    public void Manager_that_is_installed_but_not_running_is_reported_not_started()
    {
        Directory.CreateDirectory(Path.Combine("VELNONOR Technologies", "Licensing Manager"));

        Assert.Equal(ReturnValues.LicensingManagerNotStarted, new Runner().Run(new Options { Command = "lm", ClientId = "not-a-guid" }));
    }
}
