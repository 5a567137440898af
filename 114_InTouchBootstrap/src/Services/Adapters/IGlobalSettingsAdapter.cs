/*
 * Stores the UI culture as an LCID in a settings file and reads it back, falling back to a given
 * default.
 */
namespace InTouch.Bootstrap.Services.Adapters
{
    public interface IGlobalSettingsAdapter
    {
        void UpsertCultureInSettingsFile(int lcidValue);
        int ReadCultureFromSettingsOrDefaultTo(int defaultValueIfSettingsInexistent);
    }
}
