using System.Threading.Tasks;

namespace InTouch.App.Services.Dialogs;

internal interface IChannelSelector
{
    /// <summary>
    /// The chosen channel (Name), its build version and its commercial version.
    /// </summary>
    Task<(string Name, string Version, string CommercialVersion)> SelectChannelFor(string app);
}
