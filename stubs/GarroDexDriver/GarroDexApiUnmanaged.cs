// Stand-in for the native structs the GarroDex driver passes to its callbacks. No arm sends
// them here, so they carry no fields; only the compensation message is read by the wrapper.
using GarroDex.Interfaces;

namespace GarroDexApiUnmanaged
{
    /// <summary>
    /// The native message code of a compensation routine; the wrapper hands it on as the public
    /// ProbeCompensationMessage.
    /// </summary>
    public struct CompensationMessageType
    {
        public ProbeCompensationMessage Message;

        public static implicit operator ProbeCompensationMessage(CompensationMessageType type)
        {
            return type.Message;
        }
    }

    public struct ProbeCompensationPacket
    {
    }

    public struct HardProbePlaneCompensationResult
    {
    }

    public struct HardProbePlaneCompensationUpdate
    {
    }

    public struct HoleCompensationSixAxisGuidedUpdate
    {
    }

    public struct HoleCompensationUpdate
    {
    }

    public struct LlpPlaneCompensationUpdateGuidance
    {
    }

    public struct SpatResults
    {
    }

    public struct SphereCompensationUpdate
    {
    }

    public struct UserCompensationResults
    {
    }
}
