using InTouch.OperatingSystem.Services.OSscanner;
using StructureMap;

namespace InTouch.OperatingSystem;

/// <summary>
/// Registers the OS scanner; the module's streams and nanos join the flow as module "OperatingSystem".
/// </summary>
public class OperatingSystemRegistry : Registry
{
    public OperatingSystemRegistry()
    {
        For<IOSInfoScanner>().Use<OSInfoScanner>().Singleton();
    }
}
