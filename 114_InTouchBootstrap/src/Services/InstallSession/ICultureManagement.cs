/*
 * Read-write flag recording whether a culture has been chosen for setup.
 */
namespace InTouch.Bootstrap.Services.InstallSession
{
    public interface ICultureManagement
    {
        bool IsCultureSelected { get; set; }
    }
}
