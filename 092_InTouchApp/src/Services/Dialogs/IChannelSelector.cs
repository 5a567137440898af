using System.Threading.Tasks;

namespace InTouch.App.Services.Dialogs;

internal interface IChannelSelector
{
    /// <summary>
    /// Unnamed three-string tuple, so callers rely on position, not names.
    /// </summary>
    Task<(string, string, string)> SelectChannelFor(string app);
}
