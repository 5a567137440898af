/*
 * Turns one compensation record (a timestamp and three error values) into display strings for
 * binding. The record is fixed at construction, and only the display unit can change afterwards.
 * Errors are kept in millimetres and converted to the current unit each time a property is read.
 * DisplayInUnits swaps the unit and calls Refresh so that bound views read every property again. A
 * timestamp equal to one of the sentinel dates is stored as null and shown as the
 * never-compensated resource text.
 */
using System;
using System.Globalization;
using Caliburn.Micro;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.DataModels;
using GarroDex.Presentation.Properties;

namespace GarroDex.Presentation.EightAxis
{
    public class ActiveCompensationViewModel : PropertyChangedBase
    {
        private LengthUnitEnum _units;
        private readonly DateTime? _timeStamp;
        private readonly double? _verticalError;
        private readonly double? _radialError;
        private readonly double? _tangentialError;

        /// <summary>
        /// Leaves every value null, so TimeStamp shows the never-compensated text and the three
        /// error properties return empty strings.
        /// </summary>
        public ActiveCompensationViewModel()
        {
            IsValid = false;
        }

        public ActiveCompensationViewModel(bool isValid, DateTime timeStamp, double verticalError, double radialError, double tangentialError, LengthUnitEnum units)
        {
            IsValid = isValid;
            // Sentinel dates become null here so that the TimeStamp getter takes its
            // never-compensated branch.
            _timeStamp = !IsDefaultDate(timeStamp) ? timeStamp : new DateTime?();
            _verticalError = verticalError;
            _radialError = radialError;
            _tangentialError = tangentialError;
            _units = units;
        }

        public bool IsValid { get; }

        public string TimeStamp
        {
            get
            {
                if (_timeStamp == null) { return Resources.EightAxisCompensationDateNeverCompensated; }
                var localTime = _timeStamp.Value;
                // ToLocalTime leaves a Local value unchanged and treats an Unspecified Kind as UTC
                // before shifting it to the machine's time zone.
                localTime = localTime.ToLocalTime();
                return localTime.ToString(CultureInfo.CurrentCulture);
            }
        }

        public string VerticalError
        {
            get
            {
                if (_verticalError == null) { return string.Empty; }
                return ConvertToLength(_verticalError.Value);
            }
        }

        public string RadialError
        {
            get
            {
                if (_radialError == null) { return string.Empty; }
                return ConvertToLength(_radialError.Value);
            }
        }

        public string TangentialError
        {
            get
            {
                if (_tangentialError == null) { return string.Empty; }
                return ConvertToLength(_tangentialError.Value);
            }
        }

        public void DisplayInUnits(LengthUnitEnum units)
        {
            _units = units;
            // Refresh raises change notification for all properties, which is needed because the
            // formatted errors depend on _units even though no error field changed.
            Refresh();
        }

        private string ConvertToLength(double value)
        {
            // The source unit is fixed to Millimeter, so constructor error values are taken as
            // millimetres, and the numeric format string is picked to match the target unit.
            return LengthUnitHelper.Convert(LengthUnitEnum.Millimeter, _units, value)
                    .ToString(LengthUnitHelper.GetUnitStringFormat(_units));
        }

        /// <summary>
        /// Timestamps that have never been set (Datetime.MinValue.ToUniversalTime) and might not translate.
        /// Setting the default values to min or max or zero (1/1/0001 12:00 AM) results in the TimeStamp Property
        /// being set to null (Which displays as "Never Compensated" which is the goal)
        /// </summary>
        private static bool IsDefaultDate(DateTime timeStamp)
        {
            // DateTime equality compares ticks only and ignores Kind, so a Local or Unspecified
            // value with this tick count also counts as a default.
            var defaultDate = new DateTime(180000000000, DateTimeKind.Utc);
            return timeStamp == defaultDate || timeStamp == DateTime.MinValue || timeStamp == DateTime.MaxValue;
        }
    }
}
