/*
 * Checks that ProcessManager.OrderProcesses returns every given process once and places each one
 * ahead of the processes it started, judging parents by the parent ids found in the same list.
 */
using InTouch.Uninstall.Lib;
using InTouch.Uninstall.Lib.Services;
using Xunit;

namespace InTouch.Apps.Tests;

public class UninstallTests
{
    [Fact]
    public void Processes_are_stopped_parents_before_their_children()
    {
        // service (10) started a worker (11), which started a helper (12); the app (20) has no parent in the set.
        var helper = new RunningProcess("helper", 12, 11, @"C:\apps\a\helper.exe");
        var worker = new RunningProcess("worker", 11, 10, @"C:\apps\a\worker.exe");
        // Parent id 4 belongs to no process in the list, so service is a root, like app with
        // parent 1.
        var service = new RunningProcess("service", 10, 4, @"C:\apps\a\service.exe");
        var app = new RunningProcess("app", 20, 1, @"C:\apps\b\app.exe");

        var order = ProcessManager.OrderProcesses(new List<RunningProcess> { helper, worker, app, service })
            .Select(p => p.Name).ToList();

        Assert.Equal(4, order.Count);
        Assert.True(order.IndexOf("service") < order.IndexOf("worker"));
        Assert.True(order.IndexOf("worker") < order.IndexOf("helper"));
        Assert.Contains("app", order);
    }
}
