/*
 * Read-write flag recording whether the EULA has been accepted.
 */
namespace InTouch.Bootstrap.Services.InstallSession
{
    public interface IEULAManagement
    {
        bool IsEULAAccepted { get; set; }
    }
}
