/*
 * Single asynchronous Migrate step with no arguments.
 */
namespace InTouch.Sqlite.Services;

public interface IContextMigrator
{
    Task Migrate();
}
