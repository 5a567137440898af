/*
 * Exposes a string serial number that this interface only lets callers read.
 */
namespace GarroDex.Server.ProbeManagement
{

    internal interface IHaveSerialNumber
    {
        string SerialNumber { get; }
    }

}
