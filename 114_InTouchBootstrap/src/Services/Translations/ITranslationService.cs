/*
 * Looks up Translation resources by key, optionally formatting them with supplied values.
 */
namespace InTouch.Bootstrap.Services.Translations
{
    public interface ITranslationService
    {
        Translation GetResource(string key);

        Translation GetFormattedResource(string key, params object[] values);
    }
}
