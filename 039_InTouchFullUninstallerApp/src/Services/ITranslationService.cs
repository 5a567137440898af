/*
 * Creates culture-aware translations for resource keys, optionally with format arguments.
 */
namespace InTouch.FullUninstallerApp.Services;

public interface ITranslationService
{
    Translation GetResource(string key);
    Translation GetFormattedResource(string key, params object[] values);
}
