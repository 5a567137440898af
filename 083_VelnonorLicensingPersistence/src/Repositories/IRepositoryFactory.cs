/*
 * Declares one creation method each for the notification, settings and saved-login repositories.
 */
namespace Velnonor.Licensing.Persistence.Repositories
{
    public interface IRepositoryFactory
    {
        INotificationRepository CreateNotificationRepository();

        ISettingsRepository CreateSettingsRepository();

        ISavedLoginRepository CreateSavedLoginRepository();
    }
}
