/*
 * Data-free message whose type alone distinguishes it from others.
 */
namespace GarroDex.Presentation.Messages
{
    public class CalibrationReturnToOverviewMessage
    {
    }
}
