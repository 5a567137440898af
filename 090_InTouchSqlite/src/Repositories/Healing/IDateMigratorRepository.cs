/*
 * Single asynchronous date migration with no inputs and no result.
 */
namespace InTouch.Sqlite.Repositories.Healing;

public interface IDateMigratorRepository
{
    Task MigrateDatesFromTextToBinary();
}
