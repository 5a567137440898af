/*
 * Contract for stored objects identified by an integer Id.
 */
namespace UtilitiesLib.DatabaseManager
{
    public interface IDatabaseObject
    {
        int Id { get; }
    }
}
