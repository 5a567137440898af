/*
 * Shared base contract giving generator and compressor services a display name.
 */
namespace VELNONOR.AppDiagnostics.SupportData.Infrastructure.FileSupport
{
    public interface IDisplayName
    {
        string DisplayName { get; }
    }
}
