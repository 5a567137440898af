/*
 * Hands out repositories that share the injected context factory. Each call builds a new
 * repository, and with it a new context and a migration run in RepositoryBase's constructor.
 */
using Microsoft.EntityFrameworkCore;

namespace Velnonor.Licensing.Persistence.Repositories;

public class RepositoryFactory : IRepositoryFactory
{
    private readonly IDbContextFactory<LicensingContext> _contextFactory;

    public RepositoryFactory(IDbContextFactory<LicensingContext> contextFactory)
    {
        _contextFactory = contextFactory;
    }

    public INotificationRepository CreateNotificationRepository()
    {
        return new NotificationRepository(_contextFactory);
    }

    public ISettingsRepository CreateSettingsRepository()
    {
        return new SettingsRepository(_contextFactory);
    }

    public ISavedLoginRepository CreateSavedLoginRepository()
    {
        return new SavedLoginRepository(_contextFactory);
    }
}
