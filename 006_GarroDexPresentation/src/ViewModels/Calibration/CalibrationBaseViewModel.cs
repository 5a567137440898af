/*
 * Shared base for calibration dialogs: it holds the injected services, walks a list of step items
 * by index, and exposes probe and compensation state as properties that raise change notifications
 * for binding. While the dialog is active it listens for the selected device losing or regaining
 * its connection and shows a prompt for each event. Derived classes fill the data through LoadData
 * and move between steps with MoveToNextStep or MoveToStep. Around a calibration they can turn off
 * arm-as-mouse with DisableArmAsMouseAsync and later put back the saved setting with
 * RestoreArmAsMouseAsync. CalibrationSteps must be assigned before any step navigation or step
 * query runs.
 */
using System;
using System.Threading.Tasks;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.Core.ViewModels;
using GarroDex.Presentation.DataModels.Probe;
using System.Collections.ObjectModel;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using Velnonor.Ux.ViewModels;
using GarroDex.Interfaces;

namespace GarroDex.Presentation.ViewModels.Calibration
{
    public abstract class CalibrationBaseViewModel : DialogViewModelBase, ICalibrationViewModel
    {
        #region Contructors

        protected CalibrationBaseViewModel(IPromptManager promptManager, IBusyIndicatorService busyIndicatorService,
            IDeviceManager deviceManager, IProbesManager probesManager) {
            PromptManager = promptManager;
            BusyIndicatorService = busyIndicatorService;
            DeviceManager = deviceManager;
            ProbesManager = probesManager;
        }

        #endregion

        #region OnEvent
        
        /// <summary>
        /// Subscribing here and unsubscribing in OnDeactivate keeps the handlers from piling up
        /// across repeated activations. The null check lets the view model work without a device
        /// manager.
        /// </summary>
        protected override void OnActivate() {
            base.OnActivate();

            if (DeviceManager != null) {
                DeviceManager.ConnectionToSelectedDeviceLost += DeviceManagerOnConnectionToActiveDeviceLost;
                DeviceManager.ConnectionToSelectedDeviceRestored += DeviceManagerOnConnectionToSelectedDeviceRestored;
            }
        }

        /// <summary>
        /// The device handlers are detached before the base deactivation runs, so no prompt is
        /// raised for a dialog that is closing.
        /// </summary>
        protected override void OnDeactivate(bool close) {
            if (DeviceManager != null) {
                DeviceManager.ConnectionToSelectedDeviceLost -= DeviceManagerOnConnectionToActiveDeviceLost;
                DeviceManager.ConnectionToSelectedDeviceRestored -= DeviceManagerOnConnectionToSelectedDeviceRestored;
            }

            base.OnDeactivate(close);
        }
        
        #endregion

        #region Helpers

        /// <summary>
        /// The arm's current ArmAsMouse value is saved only when nothing is stored yet. A second
        /// call before a restore does nothing, so the saved original is not overwritten by the
        /// disabled state. Turning the feature off goes through the timeout helper.
        /// </summary>
        protected async Task DisableArmAsMouseAsync() {
            if (!_wasArmAsMouseEnable.HasValue) {
                _wasArmAsMouseEnable = DeviceManager.Device.ArmAsMouse;

                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => {
                    return DeviceManager.Device.EnableArmAsMouse(false);
                });
            }
        }

        /// <summary>
        /// This acts only when DisableArmAsMouseAsync saved a value. It asks the device for the
        /// saved setting and then spins inside the timed task until the property reports it.
        /// Clearing the field afterwards lets a later Disable capture a fresh value.
        /// </summary>
        protected async Task RestoreArmAsMouseAsync() {
            if (_wasArmAsMouseEnable.HasValue) {
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => {
                    DeviceManager.Device.EnableArmAsMouse(_wasArmAsMouseEnable.Value);
                    while (DeviceManager.Device.ArmAsMouse != _wasArmAsMouseEnable.Value) {
                        // Wait until the property change (the actual change might take a while)
                    }
                });

                _wasArmAsMouseEnable = null;
            }
        }

        /// <summary>
        /// Shows an error prompt with the Ok input. The device name passed in the event arguments
        /// is not used here, unlike in the restored handler.
        /// </summary>
        private void DeviceManagerOnConnectionToActiveDeviceLost(object sender, EventArgs<string> e)
            => PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_Compensation_ErrorDeviceDisconnected,
                PromptCategory.Error, PromptInputType.Ok, true));

        /// <summary>
        /// Virtual so derived dialogs can react to reconnection differently. The event parameter is
        /// placed into the reconnected message format string.
        /// </summary>
        protected virtual void DeviceManagerOnConnectionToSelectedDeviceRestored(object sender, EventArgs<string> eventArgs)
            => PromptManager.ShowPrompt(new Prompt(string.Format(Resources.MessageBox_DeviceReconnected, eventArgs.Parameter),
                PromptCategory.Information));
        
        /// <summary>
        /// Returns false and changes nothing when already on the last step. Example with 4 steps
        /// and CurrentStep 1: item 1 is deselected, CurrentStep becomes 2, item 2 is selected, and
        /// StepChanged(1) runs. Only the last-step case is checked, so CurrentStep must already be
        /// a valid index.
        /// </summary>
        protected bool MoveToNextStep() {
            if (IsOnResultStep) {
                return false;
            }

            int oldStep = CurrentStep;
            CalibrationSteps[CurrentStep].IsSelected = false;
            CalibrationSteps[++CurrentStep].IsSelected = true;
            StepChanged(oldStep);
            return true;
        }

        /// <summary>
        /// No range check is made and the result is always true, so stepNumber must be a valid
        /// index into CalibrationSteps. Moving to the current step deselects and then reselects the
        /// same item.
        /// </summary>
        protected bool MoveToStep(int stepNumber) {
            int oldStep = CurrentStep;
            CalibrationSteps[oldStep].IsSelected = false;
            CurrentStep = stepNumber;
            CalibrationSteps[stepNumber].IsSelected = true;
            StepChanged(oldStep);
            return true;
        }

        /// <summary>
        /// Overrides should call the base so that bindings to the start and result flags refresh.
        /// IsOnCalibrationSteps is not notified here.
        /// </summary>
        protected virtual void StepChanged(int previousStep) {
            NotifyOfPropertyChange(() => IsOnStartStep);
            NotifyOfPropertyChange(() => IsOnResultStep);
        }

        /// <summary>
        /// Puts the result state back to its initial values. Setting CompensationStatus to None
        /// also raises the CanSaveCompensation change through that setter. DateTime.MaxValue is
        /// used as the completion time until a new result exists.
        /// </summary>
        protected virtual void RestartCalibrationConfigurations() {
            IsCompensationResultCalculated = false;
            ErrorMessageId = ProbeCompensationMessage.ProbeCompensationPerform;
            CompensationStatus = CompensationStatus.None;
            CompensationCompletedDateTime = DateTime.MaxValue;
        }

        /// <summary>
        /// The step collection is emptied only on an explicit dispose, before the base class
        /// releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                _calibrationSteps.Clear();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Abstract methods

        /// <summary>
        /// Derived dialogs decide how to load their probe and device state for the given serial
        /// number and whether to try connecting.
        /// </summary>
        public abstract Task LoadData(string deviceSerialNumber, bool tryToConnectToDevice = false);

        #endregion

        #region Services

        protected IBusyIndicatorService BusyIndicatorService { get; }
        protected IDeviceManager DeviceManager { get; }

        protected IProbesManager ProbesManager { get; }

        protected IPromptManager PromptManager { get; }
        #endregion

        #region Properties

        /// <summary>
        /// Reset to DateTime.MaxValue by RestartCalibrationConfigurations.
        /// </summary>
        protected DateTime CompensationCompletedDateTime { get; set; }
        
        private double _accuracySpec;

        /// <summary>
        /// Gets or sets the accuracy specification.
        /// </summary>
        /// <value>The accuracy specification.</value>
        public double AccuracySpec {
            get => _accuracySpec;
            set {
                _accuracySpec = value;
                NotifyOfPropertyChange(nameof(AccuracySpec));
            }
        }

        private ProbeBaseModel _probeModel;
       
        /// <summary>
        /// ProbeSerialNumber, ProbeName and ProbeId are computed from the model, so this setter
        /// raises their change notifications as well.
        /// </summary>
        public ProbeBaseModel ProbeModel {
            get => _probeModel;
            protected set {
                _probeModel = value;
                NotifyOfPropertyChange(() => ProbeModel);
                NotifyOfPropertyChange(() => ProbeSerialNumber);
                NotifyOfPropertyChange(() => ProbeName);
                NotifyOfPropertyChange(() => ProbeId);
            }
        }

        /// <summary>
        /// Gets the probe serial number.
        /// </summary>
        /// <value>The probe serial number.</value>
        public string ProbeSerialNumber => ProbeModel !=null ? ProbeModel.SerialNumber : string.Empty;

        /// <summary>
        /// Gets the name of the probe.
        /// </summary>
        /// <value>The name of the probe.</value>
        public string ProbeName => ProbeModel != null ? ProbeModel.OriginalName : string.Empty;

        /// <summary>
        /// Gets the probe identifier.
        /// </summary>
        /// <value>The probe identifier.</value>
        public int? ProbeId => ProbeModel?.ProbeId;

        private bool _canStartCompensation;

        /// <summary>
        /// The setter raises a notification even when the value does not change.
        /// </summary>
        public bool CanStartCompensation {
            get => _canStartCompensation;
            protected set {
                _canStartCompensation = value;
                NotifyOfPropertyChange(() => CanStartCompensation);
            }
        }

        private bool _isCompensationResultCalculated;

        /// <summary>
        /// Gets a value indicating whether this instance is compensation result calculated.
        /// </summary>
        public bool IsCompensationResultCalculated {
            get => _isCompensationResultCalculated;
            set {
                // Equal values return early, so no notification is raised.
                if (value.Equals(_isCompensationResultCalculated)) {
                    return;
                }

                _isCompensationResultCalculated = value;
                NotifyOfPropertyChange(() => IsCompensationResultCalculated);
            }
        }

        /// <summary>
        /// True only for Success and Failed. Its change is raised from the CompensationStatus
        /// setter because it has no setter of its own.
        /// </summary>
        public bool CanSaveCompensation => CompensationStatus == CompensationStatus.Success || CompensationStatus == CompensationStatus.Failed;

        /// <summary>
        /// Starts at the same message that RestartCalibrationConfigurations sets.
        /// </summary>
        private ProbeCompensationMessage _errorMessage = ProbeCompensationMessage.ProbeCompensationPerform;

        public ProbeCompensationMessage ErrorMessageId {
            get => _errorMessage;
            set {
                if (_errorMessage == value) {
                    return;
                }

                _errorMessage = value;
                NotifyOfPropertyChange(nameof(ErrorMessageId));
            }
        }

        private ObservableCollection<ProcessPhaseItemViewModel> _calibrationSteps;
        public ObservableCollection<ProcessPhaseItemViewModel> CalibrationSteps {
            get => _calibrationSteps;
            set {
                _calibrationSteps = value;
                NotifyOfPropertyChange(nameof(CalibrationSteps));
            }
        }

        /// <summary>
        /// Index into CalibrationSteps. Setting it raises no notification; the step methods call
        /// StepChanged to do that.
        /// </summary>
        protected int CurrentStep { get; set; }

        public bool IsOnStartStep => CurrentStep == 0;

        /// <summary>
        /// With 4 steps, the result step is index 3. An empty collection would put the result step
        /// at index -1.
        /// </summary>
        public bool IsOnResultStep => CurrentStep == CalibrationSteps.Count - 1;

        /// <summary>
        /// True for every index between the first and the last step. With only two steps it is
        /// never true.
        /// </summary>
        public bool IsOnCalibrationSteps => !IsOnStartStep && !IsOnResultStep;
        
        private string _deviceSerialNumber;
        /// <summary>
        /// Gets the device serial number.
        /// </summary>
        /// <value>The device serial number.</value>
        public string DeviceSerialNumber {
            get => _deviceSerialNumber;
            protected set {
                _deviceSerialNumber = value;
                NotifyOfPropertyChange(nameof(DeviceSerialNumber));
            }
        }

        /// <summary>
        /// Whether this screen's compensation was saved to the arm.
        /// </summary>
        public bool CompensationSaved { get; protected set; }

        private CompensationStatus _compensationStatus;
        public CompensationStatus CompensationStatus {
            get => _compensationStatus;
            set {
                // Returns early on an unchanged value, so CanSaveCompensation is re-announced only
                // on a real change.
                if (_compensationStatus == value) {
                    return;
                }

                _compensationStatus = value;
                NotifyOfPropertyChange(nameof(CompensationStatus));
                NotifyOfPropertyChange(() => CanSaveCompensation);
            }
        }

        /// <summary>
        /// Value of ArmAsMouse property before calibration was started.
        /// </summary>
        private bool? _wasArmAsMouseEnable;
        #endregion
    }
}
