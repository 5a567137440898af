/*
 * View model for one row in a probe management list, built around a single probe model supplied by
 * LoadData. Most display properties read the model directly, so LoadData has to run before they
 * are read. Some commands only toggle flags for the compensation log panel and the delete
 * confirmation. The favorite, remove and activate commands call the probes manager while the busy
 * indicator is shown, and report failures with an error prompt. Other actions publish messages
 * through the event aggregator so a listener can react; removal finishes in two steps, first the
 * animation flag and then the removed message.
 */
using Caliburn.Micro;
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Collections;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Messages;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using Serilog;
using Serilog.Events;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace GarroDex.Presentation.ViewModels.Probe
{
    public class ProbeManagementProbeItemViewModel : PropertyChangedBase, IProbeManagementProbeItem, INotifyPropertyChanged
    {
        #region Fields
        private readonly IEventAggregator _eventAggregator;
        private readonly IPromptManager _promptManager;
        private readonly IBusyIndicatorService _busyIndicatorService;
        private readonly IProbesManager _probesManager;

        private bool _isCompensationLogVisible;
        private bool _isDeleteConfirmationVisible;
        private bool _executeRemoveAnimation;

        private RangeObservableCollection<ProbeManagementItemCompensationLogViewModel> _compensationLog;
        private ProbeBaseModel _probeModel;
        #endregion

        #region Logging
        private readonly Serilog.ILogger _logger;
        #endregion

        public ProbeManagementProbeItemViewModel(IProbesManager probesManager,
                                                 IPromptManager promptManager,
                                                 IBusyIndicatorService busyIndicatorService,
                                                 IEventAggregator eventAggregator)
        {
            _promptManager = promptManager;
            _busyIndicatorService = busyIndicatorService;
            _eventAggregator = eventAggregator;
            _probesManager = probesManager;

            // The logger is tagged with the runtime type, so instances of the sensor and touch
            // subclasses log under their own class names.
            _logger = Log.ForContext(this.GetType());
            // Created here so CompensationLog is never null, even before LoadData; LoadData
            // refills this same collection instead of replacing it.
            CompensationLog = new RangeObservableCollection<ProbeManagementItemCompensationLogViewModel>();
        }

        #region Properties
        /// <summary>
        /// These protected accessors give subclasses the injected services, which they need to
        /// override the async commands.
        /// </summary>
        protected IPromptManager PromptManager => _promptManager;

        protected IBusyIndicatorService BusyIndicatorService => _busyIndicatorService;

        protected IProbesManager ProbesManager => _probesManager;

        public ProbeBaseModel ProbeModel
        {
            get => _probeModel;
            protected set
            {
                // Assigning the model that is already set raises no notification.
                if (_probeModel == value)
                {
                    return;
                }

                _probeModel = value;
                // An empty property name tells bindings that every property changed, because
                // nearly all properties of this item read through the model.
                NotifyOfPropertyChange(string.Empty);
            }
        }

        public GarroDexModel DeviceType { get; private set; }

        public string ProbeName => _probeModel.Name;

        public virtual string SerialNumber => _probeModel.SerialNumber;

        public ProbeType ProbeType => ProbeModel.Type;

        public bool IsActive
        {
            // Reads and writes go to the shared model object itself, so the new state is visible
            // to anything else holding that model.
            get => _probeModel.IsProbeActive;
            set
            {
                if (_probeModel.IsProbeActive == value)
                {
                    return;
                }

                _probeModel.IsProbeActive = value;
                // Refreshes every property because IsRemoveActionEnable depends on IsActive.
                NotifyOfPropertyChange(string.Empty);
            }
        }

        /// <summary>
        /// True for every seat except Front, so Top and any other seat value count as dual seat.
        /// </summary>
        public bool DualSeatSupported => _probeModel.Seat != ProbeSeat.Front;

        public string Seat
        {
            get
            {
                // A seat other than Front or Top gets no label and yields null.
                switch (_probeModel.Seat)
                {
                    case ProbeSeat.Front:
                        return Resources.LabelProbeSeatFront;
                    case ProbeSeat.Top:
                        return Resources.LabelProbeSeatTop;
                    default:
                        return null;
                }
            }
        }

        public DateTime? LastCompensationDate
        {
            get
            {
                // Null only when there is no date and no log entries; with a MinValue date and two
                // log entries, DateTime.MinValue is still returned.
                if (_probeModel.CompensationDate == DateTime.MinValue
                    && CompensationLog.Count == 0)
                {
                    return null;
                }

                return _probeModel.CompensationDate;
            }
        }

        public double LastCompensationTwoSigma => _probeModel.CompensationTwoSigma;

        public bool IsLastCompensationValid => _probeModel.IsCalibrated;

        public bool IsMyProbe
        {
            get => _probeModel.IsMyProbe;
            set
            {
                if (_probeModel.IsMyProbe == value)
                {
                    return;
                }

                _probeModel.IsMyProbe = value;
                // Only IsMyProbe is notified here, because no other property of this class reads
                // it.
                NotifyOfPropertyChange(nameof(IsMyProbe));
            }
        }

        public RangeObservableCollection<ProbeManagementItemCompensationLogViewModel> CompensationLog
        {
            get => _compensationLog;
            set
            {
                // Caliburn's Set stores the value and raises a change only when it differs from
                // the current one.
                Set(ref _compensationLog, value, nameof(CompensationLog));
            }
        }

        public bool IsCompensationLogVisible
        {
            get => _isCompensationLogVisible;
            set
            {
                Set(ref _isCompensationLogVisible, value, nameof(IsCompensationLogVisible));
            }
        }

        public bool IsDeleteConfirmationVisible
        {
            get => _isDeleteConfirmationVisible;
            set
            {
                Set(ref _isDeleteConfirmationVisible, value, nameof(IsDeleteConfirmationVisible));
            }
        }

        /// <summary>
        /// Removal is allowed only for an editable probe that is not active; the sensor and touch
        /// subclasses replace this rule.
        /// </summary>
        public virtual bool IsRemoveActionEnable => _probeModel.IsEditable && !IsActive;

        /// <summary>
        /// The view watches this flag to play the removal animation and then calls
        /// RemoveProbeAnimationFinished.
        /// </summary>
        public bool StartRemoveAnimation
        {
            get => _executeRemoveAnimation;
            set
            {
                Set(ref _executeRemoveAnimation, value, nameof(StartRemoveAnimation));
            }
        }
        #endregion

        public void OpenCompensationLog()
        {
            IsCompensationLogVisible = true;
        }

        /// <summary>
        /// Only shows the confirmation; nothing is deleted until ConfirmRemoveProbeAction runs.
        /// </summary>
        public void RemoveProbe()
        {
            IsDeleteConfirmationVisible = true;
        }

        public void CloseCompensationLog()
        {
            IsCompensationLogVisible = false;
        }

        public void CancelRemoveProbeAction()
        {
            IsDeleteConfirmationVisible = false;
        }

        public virtual async Task AddToMyProbes()
        {
            BusyIndicatorService.ShowBusyIndicator();
            // The probe is identified by its id and original name; true marks it as a favorite.
            var success = await ProbesManager.UpdateFavoriteProbe(ProbeModel.ProbeId, ProbeModel.OriginalName, true);
            BusyIndicatorService.HideBusyIndicator();

            if (!success)
            {
                _logger.Error("An error occurred while adding the probe to Favorites.");

                PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_OperationAddToMyProbes_Failed, PromptCategory.Error));
                return;
            }

            // The flag changes only after the manager reports success, so a failure leaves the
            // item and the view as they were.
            IsMyProbe = true;
        }

        public virtual async Task RemoveFromMyProbes()
        {
            BusyIndicatorService.ShowBusyIndicator();
            // Same call as AddToMyProbes, with false to clear the favorite mark.
            var success = await ProbesManager.UpdateFavoriteProbe(ProbeModel.ProbeId, ProbeModel.OriginalName, false);
            BusyIndicatorService.HideBusyIndicator();

            if (!success)
            {
                _logger.Error("An error occurred while removing the probe from favorites.");

                PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_OperationRemoveMyProbes_Failed, PromptCategory.Error));
                return;
            }

            IsMyProbe = false;
        }

        public virtual async Task ConfirmRemoveProbeAction()
        {
            BusyIndicatorService.ShowBusyIndicator();
            // Id, original name, serial number and type are all passed to identify the probe being
            // deleted.
            var success = await ProbesManager.RemoveProbe(ProbeModel.ProbeId, ProbeModel.OriginalName,
                    ProbeModel.SerialNumber, ProbeModel.Type);
            BusyIndicatorService.HideBusyIndicator();

            if (!success)
            {
                _logger.Error("An error occurred while deleting the probe.");

                PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_OperationDeleteProbe_Failed, PromptCategory.Error));
                return;
            }

            // On success the row is not dropped here; the animation runs, then
            // RemoveProbeAnimationFinished publishes the removed message.
            StartRemoveAnimation = true;
        }

        public virtual async Task ActivateProbe()
        {
            // [Bug No.2]There are cases where the probe could be already set as Active in the database (even if the actual service fails).
            // In such cases, setting a probe as Active when it is already Active will not triggers a database update, and therefore
            // the UI won't be refreshed even though the local data changed.
            // So let's store whether the probe is currently active or not, so that even in case of error below, we force the UI to get an update.
            var refreshProbesListEvenOnError = ProbeModel.IsProbeActive;

            // Because the busy indicator is hidden in the finally block, it closes on success, on
            // a false result and on an exception.
            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                _logger.Information($"Change Active Probe: [Name:{ProbeName}, SerialNumber:{SerialNumber}, Type:{ProbeType}]");
                // The whole model is passed, and any success publishes ProbeChangedMessage so the
                // list reloads.
                if (!await ProbesManager.SetAsCurrentProbe(ProbeModel))
                {
                    _logger.Error($"An error occurred while setting the probe as active.");

                    PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_OperationSetAsCurrent_Failed, PromptCategory.Error));

                    // After a false result the list is refreshed only if this probe was already
                    // active before the call.
                    if (refreshProbesListEvenOnError)
                    {
                        OnProbeChanged();
                    }
                    return;
                }
                OnProbeChanged();
            }
            catch (Exception ex)
            {
                // The exception text is shown to the user as is, and the same refresh rule as the
                // false case applies.
                PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));

                if (refreshProbesListEvenOnError)
                {
                    OnProbeChanged();
                }
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// These actions hold no logic of their own; each publishes a message so the listener can
        /// open the matching screen.
        /// </summary>
        public void DuplicateProbeAction()
        {
            OnDuplicateProbe();
        }

        public void EditProbeAction()
        {
            OnOpenEditProbe();
        }

        public void RemoveProbeAnimationFinished()
        {
            OnProbeRemoved();
        }

        public void OpenCompleteCompensationLogAction()
        {
            OnOpenCompleteCompensationLog();
        }

        #region Event Messages
        /// <summary>
        /// Because it is async void, callers go on without waiting for the message to be delivered;
        /// it is protected so subclasses can also raise it.
        /// </summary>
        protected async void OnProbeChanged()
        {
            await _eventAggregator.PublishOnUIThreadAsync(new ProbeChangedMessage());
        }

        private async void OnProbeRemoved()
        {
            // Unlike the edit, duplicate and log messages, this one carries no reference to the
            // item.
            await _eventAggregator.PublishOnUIThreadAsync(new ProbeRemovedMessage());
        }

        private async void OnOpenEditProbe()
        {
            await _eventAggregator.PublishOnUIThreadAsync(new OpenEditProbeMessage(this));
        }

        private async void OnDuplicateProbe()
        {
            await _eventAggregator.PublishOnUIThreadAsync(new DuplicateProbeMessage(this));
        }

        private async void OnOpenCompleteCompensationLog()
        {
            await _eventAggregator.PublishOnUIThreadAsync(new OpenCompensationLogMessage(this));
        }
        #endregion

        public bool LoadData(ProbeBaseModel probeModel, GarroDexModel device)
        {
            // A null model is rejected with false, and the current model and log stay unchanged.
            if (probeModel == null)
            {
                return false;
            }

            // The setter refreshes every property, and DeviceType is set right after it without
            // its own notification.
            ProbeModel = probeModel;
            DeviceType = device;

            // Without calibrations the log is left as it was, which is empty on the first load.
            if (probeModel.LatestCalibrations != null)
            {
                // Only calibrations for the probe's current seat are shown; a Top probe with both
                // Front and Top entries lists only the Top ones.
                CompensationLog.ClearAndAddRange(
                    probeModel.LatestCalibrations.Where(x => x.Seat == probeModel.Seat).Select(calibration =>
                        new ProbeManagementItemCompensationLogViewModel()
                        {
                            CompensationDate = calibration.Date,
                            IsCompensationValid = calibration.IsCalibrated,
                            CompensationTwoSigma = calibration.TwoSigma
                        }));
            }

            return true;
        }
    }
}
