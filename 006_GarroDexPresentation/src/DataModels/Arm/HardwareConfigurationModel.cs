/*
 * Holds the arm hardware settings shown and edited in the presentation layer. These cover
 * identity, firmware, calibration date, battery state for the main and secondary battery, trigger
 * mode, axis flip and swap options, back button mode, tracking speed and the working volume limit.
 * Clone builds a new instance with each of the sixteen properties assigned from this one. An
 * editor can then change the copy while keeping the original for comparison or cancel.
 */
using System;
using GarroDex.Interfaces;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.DataModels.Arm
{
    public class HardwareConfigurationModel : ICloneable
    {
        public GarroDexModel ArmModel { get; set; }
        public string ArmSerialNumber { get; set; }
        public double ArmFirmwareVersion { get; set; }
        public DateTime ArmCalibrationDate { get; set; }
        public bool ArmBatteryIsCharging { get; set; }
        /// <summary>
        /// The range or unit of the battery levels is not set here; the value is stored as given.
        /// </summary>
        public double ArmBatteryLevel { get; set; }
        public bool SecondaryArmBatteryIsCharging { get; set; }
        public double SecondaryArmBatteryLevel { get; set; }

        public TriggerMode TriggerMode { get; set; }

        public bool IsStressStopsEnable { get; set; }

        /// <summary>
        /// The three axis flags are independent, so any combination of horizontal flip, vertical
        /// flip and swap can be stored.
        /// </summary>
        public bool IsAxisFlipHorizontal { get; set; }
        public bool IsAxisFlipVertical { get; set; }
        public bool IsAxisSwapHorzVert { get; set; }
        
        /// <summary>
        /// Configuration method for the arm back mouse button
        /// </summary>
        public BackButtonConfig BackButton { get; set; }

        public int TrackingSpeed { get; set; }

        public bool WorkingVolumeLimitEnabled { get; set; }

        /// <summary>
        /// A property added to this class must also be added to this initializer. Otherwise clones
        /// carry that property's default value instead.
        /// </summary>
        public object Clone()
        {
            return new HardwareConfigurationModel
                       {
                           ArmModel = ArmModel,
                           ArmSerialNumber = ArmSerialNumber,
                           ArmFirmwareVersion = ArmFirmwareVersion,
                           ArmCalibrationDate = ArmCalibrationDate,
                           ArmBatteryIsCharging = ArmBatteryIsCharging,
                           ArmBatteryLevel = ArmBatteryLevel,
                           SecondaryArmBatteryIsCharging = SecondaryArmBatteryIsCharging,
                           SecondaryArmBatteryLevel = SecondaryArmBatteryLevel,
                           TriggerMode = TriggerMode,
                           IsStressStopsEnable = IsStressStopsEnable,
                           IsAxisFlipHorizontal = IsAxisFlipHorizontal,
                           IsAxisFlipVertical = IsAxisFlipVertical,
                           IsAxisSwapHorzVert = IsAxisSwapHorzVert,
                           BackButton = BackButton,
                           TrackingSpeed = TrackingSpeed,
                           WorkingVolumeLimitEnabled = WorkingVolumeLimitEnabled
            };
        }
    }
}
