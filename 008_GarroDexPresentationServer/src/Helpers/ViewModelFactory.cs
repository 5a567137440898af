/*
 * Creates dialog view models that are ready to show: the encoder referencing dialog variant that
 * matches an arm type, and the range view port dialog. Each method constructs its model, calls
 * that model's InitializeModel with the caller's data, and returns it as an IDialog. Callers
 * therefore never receive an uninitialized model.
 */
using System;
using GarroDex.Presentation.Server.Interfaces;
using GarroDex.Presentation.Server.Properties;
using GarroDex.Presentation.Server.ViewModels.Arm;

namespace GarroDex.Presentation.Server.Helpers
{
    /// <summary>
    /// Builds the dialog view models the facade shows.
    /// </summary>
    internal static class ViewModelFactory
    {
        /// <summary>
        /// The referencing dialog of the arm type; a type without one is not supported.
        /// </summary>
        public static IDialog ReferenceEncodersModel(GarroDexType garroDexType, string armSerialNumber, int numberEncoders,
            bool[] referenceData, bool[] endStopWarningData, bool[] stressWarningData)
        {
            // Left unassigned here because every case of the switch either assigns it or throws,
            // so it is definitely assigned before InitializeModel.
            ReferenceEncodersBaseViewModel model;
            switch (garroDexType)
            {
                case GarroDexType.Edge:
                    model = new ReferenceEncodersEdgeViewModel();
                    break;
                case GarroDexType.Gage:
                    model = new ReferenceEncodersGageViewModel();
                    break;
                case GarroDexType.GageMax:
                    model = new ReferenceEncodersGageMaxViewModel();
                    break;
                case GarroDexType.Platinum:
                    model = new ReferenceEncodersPlatinumViewModel();
                    break;
                case GarroDexType.Quantum:
                    model = new ReferenceEncodersQuantumViewModel();
                    break;
                case GarroDexType.QuantumMax:
                    model = new ReferenceEncodersQuantumMaxViewModel();
                    break;
                case GarroDexType.QuantumSeries:
                    model = new ReferenceEncodersQuantumSeriesViewModel();
                    break;
                case GarroDexType.TorraRia:
                    model = new ReferenceEncodersTorraRiaViewModel();
                    break;
                default:
                    // Any arm type without a case ends here, and the resource message is formatted
                    // with that type's name inserted.
                    throw new NotSupportedException(string.Format(Resources.ReferenceEncodersErrorDeviceNotSupported, garroDexType));
            }

            // Initialization runs once after the switch, so every variant receives the same
            // arguments: the serial number, the encoder count and the three per-encoder flag
            // arrays, passed as given.
            model.InitializeModel(armSerialNumber, numberEncoders, referenceData, endStopWarningData, stressWarningData);
            return model;
        }

        public static IDialog RangeViewPortModel(string armSerialNumber)
        {
            // One view model serves every arm type, so only the serial number is needed.
            var model = new RangeViewPortViewModel();
            model.InitializeModel(armSerialNumber);
            return model;
        }
    }
}
