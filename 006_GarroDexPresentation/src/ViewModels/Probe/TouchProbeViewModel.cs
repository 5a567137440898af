/*
 * Extends the probe editor with touch-probe auxiliary switch settings, and decides which of them
 * are shown and editable from the connected device's type and its IsIProbeCapable flag. On capable
 * devices editing also depends on the probe being connected and active, so the IsConnected setter
 * re-notifies every property that depends on it.
 */
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.Factories;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Services;
using System;

namespace GarroDex.Presentation.ViewModels.Probe
{
    public class TouchProbeViewModel : ProbeViewModel
    {
        #region Public Properties

        public bool AuxiliarySwitchModeEnable
        {
            get
            {
                return CurrentModel.AuxiliarySwitchModeEnable;
            }
            set
            {
                // The result of UpdateModelProperty is ignored, so AreAuxiliarySwitchOptionsEnable
                // is re-notified on every set, including unchanged values.
                UpdateModelProperty(OriginalModel.AuxiliarySwitchModeEnable, CurrentModel.AuxiliarySwitchModeEnable, value,
                    newValue => { CurrentModel.AuxiliarySwitchModeEnable = newValue; },
                    nameof(AuxiliarySwitchModeEnable));               
                NotifyOfPropertyChange(() => AreAuxiliarySwitchOptionsEnable);
            }
        }

        /// <summary>
        /// The toggle appears only on IsIProbeCapable devices whose type is none of Edge42,
        /// Edge42V2, Prime48, Prime60 or Prime74.
        /// </summary>
        public bool ShowAuxiliarySwitchMode => DeviceManager.Device.IsIProbeCapable &&
                                               DeviceManager.DeviceType != GarroDexModel.Edge42 &&
                                               DeviceManager.DeviceType != GarroDexModel.Edge42V2 &&
                                               DeviceManager.DeviceType != GarroDexModel.Prime48 &&
                                               DeviceManager.DeviceType != GarroDexModel.Prime60 &&
                                               DeviceManager.DeviceType != GarroDexModel.Prime74;

        /// <summary>
        /// Equal to (!ShowAuxiliarySwitchMode || AuxiliarySwitchModeEnable) &amp;&amp; IsEditable.
        /// When the toggle is hidden the options are always enabled, and when it is shown they are
        /// enabled only while it is on. In both cases the probe must also be editable.
        /// </summary>
        public bool AreAuxiliarySwitchOptionsEnable =>
            (
                DeviceManager.DeviceType == GarroDexModel.Edge42
                || DeviceManager.DeviceType == GarroDexModel.Edge42V2
                || DeviceManager.DeviceType == GarroDexModel.Prime48
                || DeviceManager.DeviceType == GarroDexModel.Prime60
                || DeviceManager.DeviceType == GarroDexModel.Prime74
                || !DeviceManager.Device.IsIProbeCapable
                || AuxiliarySwitchModeEnable
            ) && IsEditable;

        public int AuxiliarySwitchDeBounceTime
        {
            get
            {
                return CurrentModel.AuxiliarySwitchDeBounceTime;
            }
            set
            {
                UpdateModelProperty(OriginalModel.AuxiliarySwitchDeBounceTime, CurrentModel.AuxiliarySwitchDeBounceTime, value,
                    newValue => { CurrentModel.AuxiliarySwitchDeBounceTime = newValue; },
                    nameof(AuxiliarySwitchDeBounceTime));
            }
        }

        public double AuxiliarySwitchMinimumAssertTime
        {
            get
            {
                return CurrentModel.AuxiliarySwitchMinimumAssertTime;
            }
            set
            {
                UpdateModelProperty(OriginalModel.AuxiliarySwitchMinimumAssertTime, CurrentModel.AuxiliarySwitchMinimumAssertTime, value,
                    newValue => { CurrentModel.AuxiliarySwitchMinimumAssertTime = newValue; },
                    nameof(AuxiliarySwitchMinimumAssertTime));
            }
        }

        /// <summary>
        /// The device list here also excludes Edge48, which ShowAuxiliarySwitchMode does not
        /// exclude, so an Edge48 can show the mode toggle without the minimum assert time.
        /// </summary>
        public bool ShowAuxiliarySwitchMinimumAssertTime => DeviceManager.DeviceType != GarroDexModel.Edge48 &&
                                                            DeviceManager.DeviceType != GarroDexModel.Edge42 &&
                                                            DeviceManager.DeviceType != GarroDexModel.Edge42V2 &&
                                                            DeviceManager.DeviceType != GarroDexModel.Prime48 &&
                                                            DeviceManager.DeviceType != GarroDexModel.Prime60 &&
                                                            DeviceManager.DeviceType != GarroDexModel.Prime74;

        public bool IsDefaultTouchProbe
        {
            get
            {
                if (!DeviceManager.Device.IsIProbeCapable) return false;

                // On capable devices, the default touch probe is the one whose serial number is
                // the string "0".
                return CurrentModel.SerialNumber.Equals("0");
            }
        }

        public bool IsIProbeCapable
        {
            get
            {
                return DeviceManager.Device.IsIProbeCapable;
            }
        }

        public override bool IsConnected
        {
            get => CurrentModel.IsConnected;
            // The value is written straight to the model without passing through
            // UpdateModelProperty. IsEditable and AreAuxiliarySwitchOptionsEnable are derived from
            // it, so they are re-notified as well.
            set
            {
                CurrentModel.IsConnected = value;
                NotifyOfPropertyChange(() => IsConnected);
                NotifyOfPropertyChange(() => IsEditable);
                NotifyOfPropertyChange(() => AreAuxiliarySwitchOptionsEnable);
            }
        }

        public override bool IsEditable
        {
            get
            {
                // Devices that are not IsIProbeCapable can always edit. Capable devices need the
                // probe to be both connected and active.
                if (!DeviceManager.Device.IsIProbeCapable) return true;
                return CurrentModel.IsConnected && CurrentModel.IsProbeActive;
            }
        }

        #endregion

        #region Constructor

        public TouchProbeViewModel(IPromptManager promptManager, IValidationManager validationManager, IDeviceManager deviceManager,
                                   IViewModelsFactory viewModelFactory, IFileManager fileManager, IProbesManager probesManager) :
                                   base(promptManager, validationManager, deviceManager, viewModelFactory, fileManager, probesManager)
        {
        }

        #endregion
    }
}
