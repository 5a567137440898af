/*
 * Abstract base view model for editing one LLP setting of type T, keeping an original and a
 * current model through the TrackableViewModel base so edits can be saved, accepted or undone. One
 * of the Load methods has to run first: it hands a model to SetOriginalModel, sets IsModelNew and
 * subscribes to the view model's own PropertyChanged. Algorithm and exposure edits from the view
 * arrive through relay commands. These push the value to the ILlpManager first, then write it into
 * the current model and publish an LlpSettingChangedMessage on the event aggregator. Save, delete,
 * undo and auto-update call the manager while the busy indicator is shown and report the outcome
 * with prompts.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Caliburn.Micro;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.Core.ViewModels;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Messages;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using Serilog;

namespace GarroDex.Presentation.ViewModels.Probe
{
    /// <summary>
    /// T must derive from LlpBaseSettingModel and have a parameterless constructor so that
    /// LoadNewDataSetting() can create a blank model for LoadDefaultValues to fill.
    /// </summary>
    public abstract class LlpBaseSettingViewModel<T> : TrackableViewModel<T>, ILlpSettingViewModel
        where T: LlpBaseSettingModel, new()
    {
        private readonly ILogger _logger;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// True only while AutoUpdateSetting is waiting on the manager; IsAutoButtonEnable reads it
        /// so the auto button cannot be pressed again during that wait.
        /// </summary>
        private bool _isExecutingAutoUpdate;
        private bool _isColorEnabled;
        private bool _isWindowingEnabled;
        private bool _isHighPrecisionModeEnabled;

        protected abstract void LoadDefaultValues(T model);

        protected LlpBaseSettingViewModel(IValidationManager validationManager, IPromptManager promptManager, IBusyIndicatorService busyIndicatorService,
            IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            // Color starts enabled, while windowing and high-precision mode start disabled until a
            // subclass or binding sets them.
            _isColorEnabled = true;
            ValidationManager = validationManager;
            PromptManager = promptManager;
            BusyIndicatorService = busyIndicatorService;
            // The logger is tagged with the runtime type, so log entries name the concrete
            // subclass rather than this base.
            _logger = Log.ForContext(GetType());

            // Both commands are created once here, and Dispose sets them to null.
            ExposureChangedCommand = new RelayCommand<double>(OnExposureChangedCommandExecuted);
            AlgorithmsIdChangedCommand = new RelayCommand<LlpScanAlgorithms>(OnAlgorithmsIdChangedCommandExecuted);
        }

        protected IValidationManager ValidationManager { get; }

        protected IPromptManager PromptManager { get; }

        protected IBusyIndicatorService BusyIndicatorService { get; }

        /// <summary>
        /// Not set by the constructor; the commands and the save, delete, undo and auto-update
        /// paths dereference it without a null check, so it has to be assigned before any of them
        /// run.
        /// </summary>
        public ILlpManager LlpManager { get; set; }
        
        
        /// <summary>
        /// Gets the current edited setting LLP.
        /// </summary>
        public LlpBaseSettingModel Setting => CurrentModel;

        /// <summary>
        /// Get if the current setting is custom setting.
        /// </summary>
        public bool IsCustomSetting => CurrentModel.IsCustomSetting;

        /// <summary>
        /// Gets or sets the LLP name.
        /// </summary>
        public string Name
        {
            get => CurrentModel.Name;
            // The base UpdateModelProperty receives the original value, the current value, the new
            // value and a setter, and decides from those whether to apply the change and track it.
            set => UpdateModelProperty(
                OriginalModel.Name,  
                CurrentModel.Name,
                value,
                newValue =>
                {
                    CurrentModel.Name = newValue;
                }
            );
        }

        /// <summary>
        /// Gets or sets the LLP current algorithm.
        /// </summary>
        public LlpScanAlgorithms AlgorithmsId
        {
            get => CurrentModel.AlgorithmsId;
            set => UpdateModelProperty(
                OriginalModel.AlgorithmsId,  
                CurrentModel.AlgorithmsId,
                value,
                newValue =>
                {
                    CurrentModel.AlgorithmsId = newValue;
                }
            );
        }

        /// <summary>
        /// Gets or sets the LLP current exposure (ms).
        /// </summary>
        public int Exposure
        {
            get => CurrentModel.Exposure;
            set => UpdateModelProperty(
                OriginalModel.Exposure,  
                CurrentModel.Exposure,
                value,
                newValue =>
                {
                    CurrentModel.Exposure = newValue;
                }
            );
        }

        /// <summary>
        /// Gets if exposure value is enable.
        /// </summary>
        public bool IsExposureEnable => CurrentModel.AlgorithmsId == LlpScanAlgorithms.FixedExposure;

        /// <summary>
        /// Gets or sets the LLP available algorithms.
        /// </summary>
        public LlpScanAlgorithms[] AvailableAlgorithms { get; set; }

        /// <summary>
        /// Gets or sets the LLP available scan rates.
        /// </summary>
        public LlpScanRates[] AvailableScanRates { get; set; }

        /// <summary>
        /// Gets or sets the LLP available scan densities.
        /// </summary>
        public LlpScanDensities[] AvailableScanDensities { get; set; }

        /// <summary>
        /// True only when the algorithm is Auto and no auto-update is running; both the
        /// IsExecutingAutoUpdate setter and OnPropertyChanged raise its change notification.
        /// </summary>
        public bool IsAutoButtonEnable=> CurrentModel.AlgorithmsId == LlpScanAlgorithms.Auto && !IsExecutingAutoUpdate;

        public bool IsColorEnabled
        {
            get => _isColorEnabled;
            set => Set(ref _isColorEnabled, value);
        }

        public bool IsWindowingEnabled
        {
            get => _isWindowingEnabled;
            set => Set(ref _isWindowingEnabled, value);
        }
        
        public bool IsHighPrecisionModeEnabled
        {
            get => _isHighPrecisionModeEnabled;
            set => Set(ref _isHighPrecisionModeEnabled, value);
        }

        public bool IsExecutingAutoUpdate
        {
            get => _isExecutingAutoUpdate;
            set
            {
                // The equality guard stops repeated assignments of the same value from raising
                // redundant notifications.
                if (value.Equals(_isExecutingAutoUpdate)) return;

                _isExecutingAutoUpdate = value;
                NotifyOfPropertyChange(nameof(IsExecutingAutoUpdate));
                // IsAutoButtonEnable depends on this flag, so it is notified together with it.
                NotifyOfPropertyChange(() => IsAutoButtonEnable);
            }
        }

        #region Relay Commands

        /// <summary>
        /// Gets or sets the command called when scan acquisition exposure has changed.
        /// </summary>
        public RelayCommand<double> ExposureChangedCommand { get; set; }

        /// <summary>
        /// Gets or sets the command called when scan algorithm has changed.
        /// </summary>
        public RelayCommand<LlpScanAlgorithms> AlgorithmsIdChangedCommand { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Load an existing LLP data setting. Original setting will have a copy of the given setting.
        /// Needed to be called before any call to <see cref="SaveSettingChanges"/>.
        /// </summary>
        /// <param name="settingItem">The LLP data setting.</param>
        /// <returns>True is setting is loaded. False otherwise.</returns>
        public bool LoadDataSetting(LlpBaseSettingModel settingItem)
        {
            // The pattern match rejects null and any setting of another subclass, returning false
            // without touching the original or current model.
            if (!(settingItem is T setting))
            {
                return false;
            }

            SetOriginalModel(setting);
            IsModelNew = false;
            
            // The subscription keeps IsExposureEnable and IsAutoButtonEnable in step with
            // AlgorithmsId; Dispose removes it.
            PropertyChanged += OnPropertyChanged;


            return true;
        }

        /// <summary>
        /// Create a new LLP data setting. Use default data setting values.
        /// Needed to be called before any call to <see cref="SaveSettingChanges"/>.
        /// </summary>
        /// <returns>True is setting is loaded. False otherwise.</returns>
        public bool LoadNewDataSetting()
        {
            var setting = new T();
            // The subclass fills the defaults before the model becomes the original, so a fresh
            // setting starts with no pending changes.
            LoadDefaultValues(setting);

            SetOriginalModel(setting);
            // Marking the model new sends SaveSettingChanges to SaveNewLlpSetting and makes
            // DeleteSetting return true without calling the manager.
            IsModelNew = true;
            
            PropertyChanged += OnPropertyChanged;


            return true;
        }

        /// <summary>
        /// Create a new LLP data setting. Duplicate the given setting setting.
        /// Needed to be called before any call to <see cref="SaveSettingChanges"/>.
        /// </summary>
        /// <param name="newSetting">The LLP data setting.</param>
        /// <returns>True is setting is loaded. False otherwise.</returns>
        public bool LoadNewDataSetting(LlpBaseSettingModel newSetting)
        {
            if (!(newSetting is T setting))
            {
                return false;
            }

            // The given setting becomes the original but is flagged new, so saving creates a
            // separate setting instead of updating the one it was duplicated from.
            SetOriginalModel(setting);
            IsModelNew = true;
            PropertyChanged += OnPropertyChanged;

            return true;
        }

        public void ReloadSettingData(LlpBaseSettingModel newSetting)
        {
            // CopyData is called on the incoming setting with CurrentModel as its argument.
            // UpdateModelChanges then accepts the result as the new baseline, so a reload leaves
            // nothing pending.
            newSetting.CopyData(CurrentModel);
            UpdateModelChanges();
            // Refresh raises change notification for every property, so all bindings re-read the
            // copied values.
            this.Refresh();
            // Published with no property name, which marks the whole setting as changed.
            OnSettingPropertyChanged();
        }

        /// <summary>
        /// Same steps as ReloadSettingData but without UpdateModelChanges, so the copied values
        /// stay as pending changes that can still be saved or undone.
        /// </summary>
        protected void UpdateSettingDataFrom(LlpBaseSettingModel setting)
        {
            setting.CopyData(CurrentModel);
            this.Refresh();
            OnSettingPropertyChanged();
        }

        /// <summary>
        /// Accept actual changes in the current setting. Use this method to clear pending changes.
        /// Be careful, you can no longer undo the changes.
        /// Needed to be called before any call to <see cref="SaveSettingChanges"/>.
        /// </summary>
        public void AcceptDataSettingChanges()
        {
            UpdateModelChanges();
        }

        /// <summary>
        /// Tell the <see cref="ILlpManager"/> to save the current LLP.
        /// </summary>
        /// <returns>Returns true if the data setting was correctly saved. False otherwise.</returns>
        public async Task<bool> SaveSettingChanges()
        {
            // Validation runs before the pending-change check, so an invalid form shows the error
            // prompt even if nothing was edited.
            if (!ValidationManager.IsViewModelValid(this))
            {
                _logger.Error("Unable to save changes because of invalid fields.");
                PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_LlpSettingsSave_ValidationError,
                    PromptCategory.Error, PromptInputType.Ok, true));
                return false;
            }

            // Having nothing to save returns false with no prompt, the same result a failed save
            // gives.
            if (!HasPendingChanges)
            {
                return false;
            }

            // new setting
            if (IsModelNew)
            {
                // The indicator is shown before the try, and the finally block hides it on every
                // exit, including the early returns.
                BusyIndicatorService.ShowBusyIndicator();
                try
                {
                    var succeeded = await LlpManager.SaveNewLlpSetting(CurrentModel);
                    if (!succeeded)
                    {
                        _logger.Error($"The new LLP setting was not saved.");
                        PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_LlpSettingsSaveNew_Unsuccess,
                            PromptCategory.Error, PromptInputType.Ok, true));
                        return false;
                    }
                    PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_LlpSettingsSaveNew_Success, PromptCategory.Success));
                }
                catch (Exception exception)
                {
                    // Exceptions from the manager are shown to the user as the prompt text and are
                    // not logged here.
                    PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
                    return false;
                }
                finally
                {
                    BusyIndicatorService.HideBusyIndicator();
                }

            }
            // modification of data setting
            else
            {
                BusyIndicatorService.ShowBusyIndicator();
                try
                {
                    var succeeded = await LlpManager.UpdateLlpSetting(CurrentModel);
                    if (!succeeded)
                    {
                        _logger.Error($"The LLP setting was not saved.");
                        PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_LlpSettingsSave_Unsuccess,
                            PromptCategory.Error, PromptInputType.Ok, true));
                        return false;
                    }
                    PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_LlpSettingsSave_Success,
                        PromptCategory.Success));
                }
                catch (Exception exception)
                {
                    PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
                    return false;
                }
                finally
                {
                    BusyIndicatorService.HideBusyIndicator();
                }

            }

            // Reached only after the manager succeeded; the saved current values become the
            // baseline, clearing pending changes.
            UpdateModelChanges();

            return true;
        }

        /// <summary>
        /// Tell the <see cref="ILlpManager"/> to delete the current LLP.
        /// </summary>
        /// <returns>Returns true if the data setting was correctly deleted. False otherwise.</returns>
        public async Task<bool> DeleteSetting()
        {
            // A new model has never been stored, so there is nothing to delete and success is
            // reported.
            if (IsModelNew)
            {
                return true;
            }

            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                var succeeded = await LlpManager.DeleteLlpSetting(CurrentModel);

                if (!succeeded)
                {
                    _logger.Error($"The LLP setting was not erased.");
                    PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_LlpSettingsDelete_Unsuccess,
                        PromptCategory.Error, PromptInputType.Ok, true));
                    return false;
                }

                PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_LlpSettingsDelete_Success,
                    PromptCategory.Success));
            }
            catch (Exception exception)
            {
                PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
                return false;
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }

            return true;
        }

        /// <summary>
        /// Sets the flag before awaiting, so the auto button disables at once; the finally block
        /// clears it even on failure. The returned setting goes through UpdateSettingDataFrom, so
        /// its values become pending changes, and errors are shown as a prompt rather than
        /// rethrown.
        /// </summary>
        public async Task AutoUpdateSetting()
        {
            IsExecutingAutoUpdate = true;
            try
            {
                UpdateSettingDataFrom(await LlpManager.AutoUpdateLlpSetting());
            }
            catch (Exception exception)
            {
                PromptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error));
            }
            finally
            {
                IsExecutingAutoUpdate = false;
            }
        }

        public async Task<bool> UndoSettingChanges(bool loadOlderSettingsOnSdk = true)
        {
            // Reverts the current model through the base class before any manager call.
            UndoModelChanges(false);

            // With false, only the local model is reverted and the manager is not told.
            if (!loadOlderSettingsOnSdk)
            {
                return true;
            }

            BusyIndicatorService.ShowBusyIndicator();
            var undoSettingChangesTask = LlpManager.SetSettingOnLlp(CurrentModel);
            // Awaiting WhenAny on the single task waits for it to finish without rethrowing its
            // exception, so the busy indicator is hidden and IsFaulted can be read afterwards.
            await Task.WhenAny(undoSettingChangesTask);
            BusyIndicatorService.HideBusyIndicator();

            return !undoSettingChangesTask.IsFaulted;
        }

        #endregion

        #region Private Methods

        protected virtual void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only AlgorithmsId has dependents here; subclasses overriding this handler need to
            // call the base to keep those notifications.
            if (e.PropertyName == nameof(AlgorithmsId))
            {
                NotifyOfPropertyChange(() => IsExposureEnable);
                NotifyOfPropertyChange(() => IsAutoButtonEnable);
            }
        }

        /// <summary>
        /// Declared async void, so callers cannot await the publish or observe its exceptions.
        /// </summary>
        protected async void OnSettingPropertyChanged<TProp>(Expression<Func<TProp>> property)
        {
            string propertyName = null;
            if (property != null)
            {
                // The cast assumes the lambda body is a plain member access such as () =>
                // Exposure, and that member's name is used; a null expression sends a null name.
                propertyName = ((MemberExpression)property.Body).Member.Name;
            }

            await _eventAggregator.PublishOnUIThreadAsync(new LlpSettingChangedMessage(CurrentModel, propertyName));
        }

        private bool RefreshExposureValue()
        {
            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                // The synchronous read-back is written through the Exposure setter, so it becomes
                // a tracked change; no LlpSettingChangedMessage is published for it.
                Exposure = LlpManager.GetLlpExposure();
            }
            catch (Exception ex)
            {
                PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                return false;
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }

            return true;
        }

        /// <summary>
        /// Virtual method that is called after an algorithm ID is updated.
        /// </summary>
        /// <param name="algorithmsIdNewValue">The new algorithm ID.</param>
        protected virtual bool AfterAlgorithmIdUpdate(LlpScanAlgorithms algorithmsIdNewValue)
        {
            // Only Auto reads the exposure back from the manager; any other algorithm returns
            // false without a manager call.
            if (algorithmsIdNewValue != LlpScanAlgorithms.Auto)
            {
                return false;
            }

            return RefreshExposureValue();
        }

        /// <summary>
        /// Method called to notify the setting change to the system.
        /// </summary>
        protected async void OnSettingPropertyChanged()
        {
            await _eventAggregator.PublishOnUIThreadAsync(new LlpSettingChangedMessage(CurrentModel));
        }

        private async void OnAlgorithmsIdChangedCommandExecuted(LlpScanAlgorithms algorithmsIdNewValue)
        {
            // Selecting the value already in the model does nothing and makes no manager call.
            if (AlgorithmsId == algorithmsIdNewValue)
            {
                return;
            }

            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                // The manager is called first, and the model changes only if this call does not
                // throw.
                await LlpManager.SetLlpScanAlgorithm(algorithmsIdNewValue);
            }
            catch (Exception ex)
            {
                PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                // The model still holds the old algorithm; raising its change notification makes
                // the bound control re-read it, undoing the selection shown in the view.
                NotifyOfPropertyChange(() => (AlgorithmsId));
                return;
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }

            // Assigning through the property tracks the change and raises PropertyChanged, which
            // refreshes IsExposureEnable and IsAutoButtonEnable.
            AlgorithmsId = algorithmsIdNewValue;
            OnSettingPropertyChanged(() => AlgorithmsId);
            // Runs after the message is published, and its return value is ignored.
            AfterAlgorithmIdUpdate(algorithmsIdNewValue);
        }

        private async void OnExposureChangedCommandExecuted(double exposureNewValue)
        {
            // The double from the view is truncated toward zero before comparing: with Exposure at
            // 12, a value of 12.9 becomes 12 and nothing is sent.
            if (Exposure == (int)exposureNewValue)
            {
                return;
            }

            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                await LlpManager.SetLlpExposure((int)exposureNewValue);
            }
            catch (Exception ex)
            {
                PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                // On failure Exposure keeps its old value, and the notification makes the bound
                // control snap back to it.
                NotifyOfPropertyChange(() => (Exposure));
                return;
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }

            Exposure = (int)exposureNewValue;
            OnSettingPropertyChanged(() => Exposure);
        }

        /// <summary>
        /// After disposing, the commands and both models are null, so any member that reads
        /// CurrentModel would throw a NullReferenceException.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ExposureChangedCommand = null;
                AlgorithmsIdChangedCommand = null;
                PropertyChanged -= OnPropertyChanged;
                CurrentModel = null;
                OriginalModel = null;
            }
            base.Dispose(disposing);
        }

        #endregion

    }
}
