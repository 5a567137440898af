/*
 * Separate type with exactly the members of FileSupportServices, adding none.
 */
namespace VELNONOR.AppDiagnostics.SupportData.Infrastructure.Model
{
    public class AdditionalFileSupportServices : FileSupportServices
    {
    }
}
