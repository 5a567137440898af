/*
 * Exposes an auxiliary switch flag that callers can both read and set.
 */
namespace GarroDex.Server.ProbeManagement
{

    internal interface IHaveAuxiliarySwitch
    {
        bool AuxiliarySwitchEnabled { get; set; }
    }

}
