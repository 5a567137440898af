/*
 * Holds the chosen privacy-consent option as a readable and writable GDPRResult.
 */
using GDPR.Ux;

namespace InTouch.Bootstrap.Services.InstallSession
{
    public interface IGDPRManagement
    {
        GDPRResult GDPRSelectedOption { get; set; }
    }
}
