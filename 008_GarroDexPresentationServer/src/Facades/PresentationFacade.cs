/*
 * Builds the arm dialogs for callers outside this assembly. Each method passes a view-model
 * factory to DialogHelper, which runs the factory and creates the window on a new UI thread. The
 * method then casts the returned IDialog to the caller's interface, so a mismatched model type
 * yields null.
 */
using System.Diagnostics.CodeAnalysis;
using GarroDex.Presentation.Server.Helpers;
using GarroDex.Presentation.Server.Interfaces;

namespace GarroDex.Presentation.Server.Facades
{
    [ExcludeFromCodeCoverage]
    public static class PresentationFacade
    {
        public static IReferenceEncodersDialog CreateReferenceEncodersDialog(GarroDexType garroDexType, string armSerialNumber, int numberEncoders,
            bool[] referenceData = null, bool[] endStopWarningData = null, bool[] stressWarningData = null)
        {
            // The reference-encoders dialog is fixed at 600 by 450, cannot be closed by the user
            // and starts hidden until its view model is shown.
            return DialogHelper.LaunchDialogInNewThread(() =>
                ViewModelFactory.ReferenceEncodersModel(garroDexType, armSerialNumber, numberEncoders, referenceData, endStopWarningData, stressWarningData),
                600, 450, canClose: false, showWindow: false) as IReferenceEncodersDialog;
        }

        public static IRangeViewPortDialog CreateRangeViewPortDialog(string armSerialNumber, double windowWidth = 280, double windowHeight = 500)
        {
            return DialogHelper.LaunchDialogInNewThread(() => ViewModelFactory.RangeViewPortModel(armSerialNumber),
                windowWidth, windowHeight, canClose: false, showWindow: true) as IRangeViewPortDialog;
        }
    }
}
