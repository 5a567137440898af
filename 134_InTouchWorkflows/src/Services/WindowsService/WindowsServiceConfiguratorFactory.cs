/*
 * Returns the registered configurator whose Type matches a case-insensitively parsed
 * WindowsServiceTypes name; a name that does not parse throws InvalidOperationException.
 */
namespace InTouch.Workflows.Services.WindowsService;

public class WindowsServiceConfiguratorFactory : IWindowsServiceConfiguratorFactory
{
    private readonly IWindowsServiceConfigurator[] _windowsServiceConfigurators;
    public WindowsServiceConfiguratorFactory(IWindowsServiceConfigurator[] windowsServiceConfigurators)
    {
        _windowsServiceConfigurators = windowsServiceConfigurators;
    }

    public IWindowsServiceConfigurator GetConfigurator(string type)
    {
        if (!Enum.TryParse(type, true, out WindowsServiceTypes typeParsed))
            throw new InvalidOperationException("Type is not supported " + type);

        // First throws when no registered configurator has the parsed type.
        return _windowsServiceConfigurators.First(wsc => wsc.Type == typeParsed);
    }

    public bool IsWindowsServiceType(string type)
    {
        // Enum.TryParse also accepts numeric strings, including numbers with no named member.
        return Enum.TryParse(type, true, out WindowsServiceTypes _);
    }
}
