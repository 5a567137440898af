using Velnonor.Licensing.Core.SavedLogin;
using Microsoft.EntityFrameworkCore;

namespace Velnonor.Licensing.Persistence.Configurations
{
    internal partial class SavedLoginSelectionConfig : IEntityTypeConfiguration<SavedLoginSelection>
    {
    }
}
