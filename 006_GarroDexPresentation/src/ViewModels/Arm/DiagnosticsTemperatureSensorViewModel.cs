/*
 * Formats one temperature reading for a diagnostics list. The constructor fixes a sensor number
 * from 1 to 9. It then picks a title from that number, the arm model and the encoder count. Update
 * reads the RawEncNTemperature field that matches the sensor number from each device update and
 * reformats Temperature, and Set raises the change notification.
 */
using System;
using GarroDex.Interfaces;
using GarroDex.Presentation.Properties;
using Caliburn.Micro;

namespace GarroDex.Presentation.ViewModels.Arm
{
    public class DiagnosticsTemperatureSensorViewModel : PropertyChangedBase
    {
        private readonly int _sensorNumber;
        private readonly GarroDexModel _armModel;
        private readonly int _numberOfEncoders;

        private string _temperature;

        public DiagnosticsTemperatureSensorViewModel(GarroDexModel armModel, int numberOfEncoders, int sensorNumber)
        {
            // Checked before any field is set, so both switch statements below always reach a
            // numbered case; any other value throws ArgumentException.
            if (sensorNumber < 1 || sensorNumber > 9)
            {
                throw new ArgumentException("Sensor number must be between 1 and 9 inclusive.", "sensorNumber");
            }

            _sensorNumber = sensorNumber;
            _armModel = armModel;
            _numberOfEncoders = numberOfEncoders;

            Title = GetTitle(_sensorNumber);
            // The initial value shows as "000.0000°" until the first Update arrives.
            Temperature = string.Format("{0:000.0000}°", 0.0);
        }

        public string Title { get; }

        public string Temperature
        {
            get { return _temperature; }
            private set { Set(ref _temperature, value); }
        }

        /// <summary>
        /// Sensor N reads RawEncNTemperature. The format pads to three integer digits and four
        /// decimals: 23.5 becomes "023.5000°" and -5.25 becomes "-005.2500°".
        /// </summary>
        public void Update(IGarroDexUpdate armUpdate)
        {
            double sensorTemperature = 0.0;

            switch (_sensorNumber)
            {
                case 1:
                    sensorTemperature = armUpdate.RawEnc1Temperature;
                    break;
                case 2:
                    sensorTemperature = armUpdate.RawEnc2Temperature;
                    break;
                case 3:
                    sensorTemperature = armUpdate.RawEnc3Temperature;
                    break;
                case 4:
                    sensorTemperature = armUpdate.RawEnc4Temperature;
                    break;
                case 5:
                    sensorTemperature = armUpdate.RawEnc5Temperature;
                    break;
                case 6:
                    sensorTemperature = armUpdate.RawEnc6Temperature;
                    break;
                case 7:
                    sensorTemperature = armUpdate.RawEnc7Temperature;
                    break;
                case 8:
                    sensorTemperature = armUpdate.RawEnc8Temperature;
                    break;
                case 9:
                    sensorTemperature = armUpdate.RawEnc9Temperature;
                    break;
            }

            Temperature = string.Format("{0:000.0000}°", sensorTemperature);
        }

        /// <summary>
        /// Sensor 1 gets the base legend, sensors 2 to 7 get the encoder 1 to 6 legends, and sensor
        /// 9 gets the encoder 8 legend.
        /// </summary>
        private string GetTitle(int sensorNumber)
        {
            switch (_sensorNumber)
            {
                case 1:
                    return Resources.PlotTemperatureSeriesBaseLegend;
                case 2:
                    return Resources.PlotTemperatureSeriesEncoder1Legend;
                case 3:
                    return Resources.PlotTemperatureSeriesEncoder2Legend;
                case 4:
                    return Resources.PlotTemperatureSeriesEncoder3Legend;
                case 5:
                    return Resources.PlotTemperatureSeriesEncoder4Legend;
                case 6:
                    return Resources.PlotTemperatureSeriesEncoder5Legend;
                case 7:
                    return Resources.PlotTemperatureSeriesEncoder6Legend;
                case 8:
                    // Sensor 8 on a WallE model with exactly six encoders gets the encoder 8
                    // legend; every other case gets encoder 7. DiagnosticsViewModel creates
                    // encoders plus two sensors for WallE, so with six encoders the last row is
                    // sensor 8, labeled encoder 8.
                    return _armModel == GarroDexModel.WallEHorizontal ||
           _armModel == GarroDexModel.WallEHorizontalNoCounterWeight ||
           _armModel == GarroDexModel.WallEVertical ||
           _armModel == GarroDexModel.WallEVerticalNoCounterWeight ||
           _armModel == GarroDexModel.WallEVerticalHorizontal
                               ? _numberOfEncoders == 6 ? Resources.PlotTemperatureSeriesEncoder8Legend : Resources.PlotTemperatureSeriesEncoder7Legend
                               : Resources.PlotTemperatureSeriesEncoder7Legend;
                case 9:
                    return Resources.PlotTemperatureSeriesEncoder8Legend;
                default:
                    throw new ArgumentException(string.Format("{0} is not a valid sensor number", sensorNumber), "sensorNumber");
            }
        }
    }
}
