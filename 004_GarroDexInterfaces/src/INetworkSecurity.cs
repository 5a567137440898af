/*
 * Holds a network's security type and a password that can be read as a property but is set only
 * through SetPassword.
 */
namespace GarroDex.Interfaces
{
    public interface INetworkSecurity
    {
        SecurityType Security { get; set; }
        string Password { get; }
        void SetPassword(string password);
    }
}
