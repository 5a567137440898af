/*
 * Contract for objects that serialise themselves to a string.
 */
namespace UtilitiesLib.JSON
{
    public interface IJsonWriter
    {
        string Serialize();
    }
}
