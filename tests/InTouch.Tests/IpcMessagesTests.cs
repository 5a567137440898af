using InTouch.DTO;
using InTouch.IPC.DTOs.OperationEvents;
using Newtonsoft.Json;
using Xunit;

namespace InTouch.Tests;

/// <summary>
/// The operation reports the service publishes travel as JSON (Newtonsoft, as the IPC publisher and
/// subscriber write and read them); a subscriber must get back what was sent.
/// </summary>
public class IpcMessagesTests
{
    [Fact]
    public void Operation_completed_report_keeps_its_app_outcome_and_error_parameters_over_the_wire()
    {
        var app = new App("PointsViewer", "2.1.0", "Stable", "2.1", "PV-2", "Executable", "PointsViewer.exe",
            [new AppInfo("Codecs", "1.0.0", "Stable")], [new Resource { Name = "Description", Content = "Views clouds" }]);
        var id = Guid.NewGuid();
        var sent = new OperationCompleted(app, OperationContext.Update, id, OperationState.Failed,
            OperationExitCodeEnum.FailedToDownloadFiles, ["cdn.example", "timeout"]);

        var received = (OperationCompleted)JsonConvert.DeserializeObject(JsonConvert.SerializeObject(sent), typeof(OperationCompleted))!;

        Assert.Equal(id, received.Id);
        Assert.Equal(OperationContext.Update, received.Context);
        Assert.Equal(OperationState.Failed, received.State);
        Assert.Equal(OperationExitCodeEnum.FailedToDownloadFiles, received.ExitCode);
        Assert.Equal(new[] { "cdn.example", "timeout" }, received.ErrorParameters);
        Assert.Equal(("PointsViewer", "2.1.0", "Stable", "PointsViewer.exe"), (received.App.Name, received.App.FullVersion, received.App.Channel, received.App.ExecutablePath));
        Assert.Equal("Codecs", Assert.Single(received.App.Related).Name);
        Assert.Equal("Views clouds", Assert.Single(received.App.Resources).Content);
    }
}
