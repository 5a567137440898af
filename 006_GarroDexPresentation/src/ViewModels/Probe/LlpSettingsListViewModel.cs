/*
 * Keeps the list of LLP scan settings for one probe type, tracks which entry is current, and
 * applies a newly selected entry to the probe through LlpManager. LoadData must run first: it sets
 * the LLP type and editability, then builds one setting view model per stored setting plus a clone
 * of the supplied custom setting. Selection, cloning, adding, deleting and undo all go through
 * CurrentSettingViewModel, whose setter pushes the shared color, windowing and high-precision
 * flags onto whichever entry becomes current. When applying a setting or an undo fails, the code
 * falls back to the custom entry, reloaded from what the LLP reports, and then logs and prompts.
 * Changes to the current setting are announced to other view models with LlpSettingChangedMessage
 * on the event aggregator.
 */
using AutoMapper;
using Caliburn.Micro;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.Core.ViewModels;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Factories;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Messages;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

namespace GarroDex.Presentation.ViewModels.Probe
{
    public class LlpSettingsListViewModel : DialogViewModelBase, ILlpSettingsListViewModel
    {
        #region Constructor

        /// <summary>
        /// The collection and its CollectionChanged handler are set up here, so SaveAsNewCommand's
        /// availability is re-queried on every add, remove or clear.
        /// </summary>
        public LlpSettingsListViewModel(IViewModelsFactory viewModelsFactory,
                                        IPromptManager promptManager,
                                        IValidationManager validationManager,
                                        IWindowManagerAsync windowManager,
                                        IBusyIndicatorService busyIndicatorService,
                                        IEventAggregator eventAggregator)
        {
            _viewModelsFactory = viewModelsFactory;
            _promptManager = promptManager;
            _validationManager = validationManager;
            _windowManager = windowManager;
            _busyIndicatorService = busyIndicatorService;
            _eventAggregator = eventAggregator;
            // Color starts enabled while windowing and high-precision start false; these values
            // are copied onto each entry that becomes current.
            _isColorEnabled = true;
            _logger = Log.ForContext(GetType());

            SettingsViewModelList = new ObservableCollection<ILlpSettingViewModel>();
            SettingsViewModelList.CollectionChanged += SettingsViewModelList_CollectionChanged;

            SaveCommand = new RelayCommand(SaveCurrentSetting);
            SaveAsNewCommand = new RelayCommand(CloneCurrentSetting, CanCloneCurrentSetting);
            SelectedSettingChangedCommand = new RelayCommand<ILlpSettingViewModel>(SelectedSettingChanged);
        }

        #endregion Constructor

        #region Properties

        #region Public Properties

        public LlpScanAlgorithms[] AvailableAlgorithms { get; set; }

        public LlpScanRates[] AvailableScanRates { get; set; }

        public LlpScanDensities[] AvailableScanDensities { get; set; }

        /// <summary>
        /// These three flags belong to the list rather than to one entry: the setter forwards the
        /// value to the current entry, and the CurrentSettingViewModel setter reapplies all three
        /// on each selection change. None of them raises a property-change notification.
        /// </summary>
        public bool IsColorEnabled
        {
            get { return _isColorEnabled; }
            set
            {
                _isColorEnabled = value;

                if (CurrentSettingViewModel != null)
                {
                    CurrentSettingViewModel.IsColorEnabled = value;
                }
            }
        }

        public bool IsWindowingEnabled
        {
            get { return _isWindowingEnabled; }
            set
            {
                _isWindowingEnabled = value;

                if (CurrentSettingViewModel != null)
                {
                    CurrentSettingViewModel.IsWindowingEnabled = value;
                }
            }
        }

        public bool IsHighPrecisionModeEnabled
        {
            get { return _isHighPrecisionModeEnabled; }
            set
            {
                _isHighPrecisionModeEnabled = value;

                if (CurrentSettingViewModel != null)
                {
                    CurrentSettingViewModel.IsHighPrecisionModeEnabled = value;
                }
            }
        }

        public ObservableCollection<ILlpSettingViewModel> SettingsViewModelList
        {
            get => _settingsViewModelList;
            set
            {
                _settingsViewModelList = value;
                NotifyOfPropertyChange(() => SettingsViewModelList);
            }
        }

        /// <summary>
        /// Assigning only changes the local selection and does not apply the setting to the probe;
        /// SelectAndLoadSetting does that. Setting null skips the flag copy but still notifies,
        /// which makes CanDeleteCurrentSetting false.
        /// </summary>
        public ILlpSettingViewModel CurrentSettingViewModel
        {
            get => _currentSettingViewModel;
            set
            {
                _currentSettingViewModel = value;

                if (_currentSettingViewModel != null)
                {
                    _currentSettingViewModel.IsColorEnabled = IsColorEnabled;
                    _currentSettingViewModel.IsWindowingEnabled = IsWindowingEnabled;
                    _currentSettingViewModel.IsHighPrecisionModeEnabled = IsHighPrecisionModeEnabled;
                }

                NotifyOfPropertyChange(() => CurrentSettingViewModel);
                NotifyOfPropertyChange(() => CanDeleteCurrentSetting);
            }
        }

        public ProbLlpType LlpType { get; private set; }

        public ILlpManager LlpManager { get; set; }

        public bool IsEditable { get; private set; }

        public RelayCommand SaveCommand { get; set; }
        public RelayCommand SaveAsNewCommand { get; set; }
        public RelayCommand<ILlpSettingViewModel> SelectedSettingChangedCommand { get; set; }

        #endregion Public Properties

        #endregion Properties

        #region Methods

        #region Public Methods

        /// <summary>
        /// The method is async void, so callers cannot await it, and it expects
        /// CurrentSettingViewModel to be non-null.
        /// </summary>
        public async void AutoUpdateLlpSetting()
        {
            await CurrentSettingViewModel.AutoUpdateSetting();
        }

        /// <summary>
        /// Skips the save when the current entry has no pending changes, so no save call is made
        /// for an unchanged setting.
        /// </summary>
        public async void SaveCurrentSetting()
        {
            if (!CurrentSettingViewModel.HasPendingChanges)
            {
                return;
            }

            await CurrentSettingViewModel.SaveSettingChanges();
        }

        /// <summary>
        /// Only non-custom entries can be deleted, so the custom entry is always left in the list
        /// as the fallback.
        /// </summary>
        public bool CanDeleteCurrentSetting => CurrentSettingViewModel != null && !CurrentSettingViewModel.IsCustomSetting;

        public async void DeleteCurrentSetting()
        {
            ILlpSettingViewModel settingToRemove = CurrentSettingViewModel;

            if (await settingToRemove.DeleteSetting())
            {
                // The selection moves to the first custom entry before the deleted one is removed,
                // so the current entry is never the item being removed. First throws
                // InvalidOperationException if no custom entry exists.
                CurrentSettingViewModel = SettingsViewModelList.First(x => x.IsCustomSetting == true);
                SettingsViewModelList.Remove(settingToRemove);
            }
        }

        public bool CanCloneCurrentSetting()
        {
            return CurrentSettingViewModel != null;
        }

        /// <summary>
        /// Clone flow: ask for a name in a dialog, stop if it was not confirmed, copy the current
        /// Setting into a new model, add it as a new entry, undo pending edits on the source, then
        /// select and save the clone.
        /// </summary>
        public async void CloneCurrentSetting()
        {
            IPickLlpSettingName popupViewModel = _viewModelsFactory.GetInstance<PickLlpSettingNameViewModel, IPickLlpSettingName>();
            await _windowManager.ShowDialogAsync(popupViewModel);

            if (!popupViewModel.OperationSuccess)
            {
                return;
            }

            // The copy is taken before the source is undone, so the clone carries whatever the
            // source Setting holds at this point, and the source then returns to its previous
            // values.
            var cloneModel = CurrentSettingViewModel.Setting.CreateEmptyModel();
            CurrentSettingViewModel.Setting.CopyData(cloneModel);
            cloneModel.Name = popupViewModel.NewSettingName;

            // Each new entry gets the same manager and option arrays as the list;
            // LoadNewDataSetting(cloneModel) marks it as a new setting built from the copied data.
            ILlpSettingViewModel newSettingViewModel = _viewModelsFactory.CreateLlpSettingViewModel(LlpType);
            newSettingViewModel.LlpManager = LlpManager;
            newSettingViewModel.AvailableAlgorithms = AvailableAlgorithms;
            newSettingViewModel.AvailableScanRates = AvailableScanRates;
            newSettingViewModel.AvailableScanDensities = AvailableScanDensities;
            newSettingViewModel.LoadNewDataSetting(cloneModel);
            SettingsViewModelList.Add(newSettingViewModel);

            await CurrentSettingViewModel.UndoSettingChanges(false);

            // The clone becomes current only after the undo, so the undo still runs on the source
            // entry and the save runs on the clone.
            CurrentSettingViewModel = newSettingViewModel;

            await CurrentSettingViewModel.SaveSettingChanges();
        }

        /// <summary>
        /// The entry is added and selected locally without being applied to the LLP and without
        /// being saved.
        /// </summary>
        public void AddNewSetting()
        {
            ILlpSettingViewModel newSettingViewModel = _viewModelsFactory.CreateLlpSettingViewModel(LlpType);
            newSettingViewModel.LlpManager = LlpManager;
            newSettingViewModel.AvailableAlgorithms = AvailableAlgorithms;
            newSettingViewModel.AvailableScanRates = AvailableScanRates;
            newSettingViewModel.AvailableScanDensities = AvailableScanDensities;
            newSettingViewModel.LoadNewDataSetting();

            SettingsViewModelList.Add(newSettingViewModel);
            CurrentSettingViewModel = newSettingViewModel;
        }

        /// <summary>
        /// After a successful undo, other view models are told the current setting changed. When
        /// the undo fails, the code falls back to the custom entry; the logged and prompted text
        /// depends on whether that fallback worked, and the method returns false in both failure
        /// cases.
        /// </summary>
        public async Task<bool> UndoCurrentSetting()
        {
            if (await CurrentSettingViewModel.UndoSettingChanges())
            {
                await _eventAggregator.PublishOnUIThreadAsync(new LlpSettingChangedMessage(CurrentSettingViewModel.Setting));
                return true;
            }

            bool customSettingSuccess = SetCustomSettingAndReloadData();
            _logger.Error(customSettingSuccess ? Resources.LlpSettingsList_ErrorOnApplyNewSettingAndOnRevert 
                                               : Resources.LlpSettingsList_ErrorOnApplyNewSetting);

            _promptManager.ShowPrompt(customSettingSuccess
                                      ? new Prompt(Resources.LlpSettingsList_ErrorOnApplyNewSettingAndOnRevert, PromptCategory.Error)
                                      : new Prompt(Resources.LlpSettingsList_ErrorOnApplyNewSetting, PromptCategory.Error));
            return false;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Returns false only when loading the stored settings throws; the error is shown as a
        /// prompt and the list stays empty.
        /// </summary>
        private async Task<bool> LoadProbeViewModelSettingsList(LlpBaseSettingModel customSetting)
        {
            var currentProbeSettingsList = new List<LlpBaseSettingModel>();
            // When the list is not editable, the stored settings are not loaded and the list holds
            // only the custom clone.
            if (IsEditable)
            {
                try
                {
                    currentProbeSettingsList = await LlpManager.LoadLlpSettings();
                }
                catch (Exception ex)
                {
                    _promptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                    return false;
                }
            }
            
            // The custom setting is cloned, so changes made through its entry, including the
            // clamping below, do not touch the caller's object.
            var customProbe = (LlpBaseSettingModel)customSetting.Clone();

            // The custom clone becomes current only when no stored setting is flagged current.
            // This means the loop below always finds at least one current entry.
            if (!currentProbeSettingsList.Any(x => x.IsCurrentSetting))
            {
                customProbe.IsCurrentSetting = true;
            }

            currentProbeSettingsList.Add(customProbe);

            foreach (var currentSetting in currentProbeSettingsList)
            {
                var setting = currentSetting as LlpV6SettingModel;

                // V6 models have MaxScanRate clamped into the manager's range before loading. For
                // example, with a range of 100 to 500, a value of 50 becomes Max(50,100)=100, then
                // Min(100,500)=100, and 700 becomes 500.
                if (setting != null && LlpManager.MaxScanRateSupported)
                {
                    setting.MaxScanRate = Math.Max(setting.MaxScanRate, LlpManager.MinMaxScanRate);
                    setting.MaxScanRate = Math.Min(setting.MaxScanRate, LlpManager.MaxMaxScanRate);
                }

                ILlpSettingViewModel newSettingViewModel = _viewModelsFactory.CreateLlpSettingViewModel(LlpType);
                newSettingViewModel.LlpManager = LlpManager;
                newSettingViewModel.AvailableAlgorithms = AvailableAlgorithms;
                newSettingViewModel.AvailableScanRates = AvailableScanRates;
                newSettingViewModel.AvailableScanDensities = AvailableScanDensities;
                newSettingViewModel.LoadDataSetting(currentSetting);
                SettingsViewModelList.Add(newSettingViewModel);

                // If several models are flagged current, the last one in the list wins, and the
                // custom clone is always last.
                if (currentSetting.IsCurrentSetting)
                {
                    CurrentSettingViewModel = newSettingViewModel;
                }
            }

            return true;
        }

        /// <summary>
        /// Clicking the current entry again does nothing. Otherwise the setting is applied to the
        /// LLP before the selection changes.
        /// </summary>
        private async void SelectedSettingChanged(ILlpSettingViewModel newSelectedSetting)
        {
            if (CurrentSettingViewModel == newSelectedSetting)
            {
                return;
            }

            await SelectAndLoadSetting(newSelectedSetting);
        }

        private async Task SelectAndLoadSetting(ILlpSettingViewModel newSelectedSetting)
        {
            _busyIndicatorService.ShowBusyIndicator();
            Task setSettingOnLlpTask = LlpManager.SetSettingOnLlp(newSelectedSetting.Setting);
            // WhenAny on a single task waits for it to finish without rethrowing its exception.
            // That is why the fault is checked through IsFaulted instead of with try/catch.
            await Task.WhenAny(setSettingOnLlpTask);

            // On failure the selection falls back to the custom entry, reloaded from the LLP's
            // current setting, so the UI shows what the probe really holds rather than the setting
            // that failed.
            if (setSettingOnLlpTask.IsFaulted)
            {
                bool customSettingSuccess = SetCustomSettingAndReloadData();
                _logger.Error(customSettingSuccess ? Resources.LlpSettingsList_ErrorOnApplyNewSettingAndOnRevert 
                                                   : Resources.LlpSettingsList_ErrorOnApplyNewSetting);
                _promptManager.ShowPrompt(customSettingSuccess
                                          ? new Prompt(Resources.LlpSettingsList_ErrorOnApplyNewSettingAndOnRevert, PromptCategory.Error)
                                          : new Prompt(Resources.LlpSettingsList_ErrorOnApplyNewSetting, PromptCategory.Error));
            }
            else
            {
                CurrentSettingViewModel = newSelectedSetting;
            }

            _busyIndicatorService.HideBusyIndicator();

            // The message is published on success and on failure, and carries the setting that
            // ends up current.
            await _eventAggregator.PublishOnUIThreadAsync(new LlpSettingChangedMessage(CurrentSettingViewModel.Setting));
        }

        /// <summary>
        /// Returns false instead of throwing when reading the LLP setting, finding a custom entry,
        /// or reloading it fails. The busy indicator is hidden in finally on both paths.
        /// </summary>
        private bool SetCustomSettingAndReloadData()
        {
            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                LlpBaseSettingModel settingInLlp = LlpManager.GetCurrentLlpSetting();
                ILlpSettingViewModel customSettingViewModel = SettingsViewModelList.First(x => x.IsCustomSetting);
                customSettingViewModel.ReloadSettingData(settingInLlp);
                CurrentSettingViewModel = customSettingViewModel;
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error setting custom settings");
                return false;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// The handler only re-queries SaveAsNewCommand's CanExecute so the button state is
        /// recomputed after the list changes.
        /// </summary>
        private void SettingsViewModelList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SaveAsNewCommand.RequeryCanExecute();
        }

        #endregion Private Methods

        #endregion Methods

        #region Fields

        private ObservableCollection<ILlpSettingViewModel> _settingsViewModelList;
        private ILlpSettingViewModel _currentSettingViewModel;
        private readonly IViewModelsFactory _viewModelsFactory;
        private readonly IPromptManager _promptManager;
        private readonly IValidationManager _validationManager;
        private readonly IWindowManagerAsync _windowManager;
        private readonly IBusyIndicatorService _busyIndicatorService;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILogger _logger;
        private bool _isColorEnabled;
        private bool _isWindowingEnabled;
        private bool _isHighPrecisionModeEnabled;

        #endregion Fields

        #region ILlpSettingsListViewModel

        /// <summary>
        /// LlpType and IsEditable must be set before loading, because the loader reads both.
        /// </summary>
        public async Task<bool> LoadData(ProbLlpType llpType, LlpBaseSettingModel customSetting, bool isEditable)
        {
            LlpType = llpType;
            IsEditable = isEditable;
            return await LoadProbeViewModelSettingsList(customSetting);
        }

        /// <summary>
        /// Reports true when any entry has unsaved edits or when validation of this list view model
        /// fails.
        /// </summary>
        public bool HasPendingChanges()
        {
            return SettingsViewModelList.Any(x => x.HasPendingChanges) || !_validationManager.IsViewModelValid(this);
        }

        /// <summary>
        /// With no current entry, the check counts as valid.
        /// </summary>
        public bool IsCurrentSettingValid()
        {
            return CurrentSettingViewModel == null || _validationManager.IsViewModelValid(CurrentSettingViewModel);
        }

        /// <summary>
        /// When the current entry is the custom one, its changes are accepted in place. Otherwise
        /// the custom entry is reloaded with the current entry's Setting, so the custom entry
        /// mirrors the selection.
        /// </summary>
        public void UpdateCustomSetting()
        {
            if (CurrentSettingViewModel.IsCustomSetting)
            {
                CurrentSettingViewModel.AcceptDataSettingChanges();
            }
            else
            {
                ILlpSettingViewModel customSettingViewModel = SettingsViewModelList.First(x => x.IsCustomSetting);
                customSettingViewModel.ReloadSettingData(CurrentSettingViewModel.Setting);
            }
        }

        /// <summary>
        /// Returns true immediately when the custom entry is current and unchanged. When another
        /// entry is current, the selection moves to the custom entry without applying it to the
        /// LLP, and then undoes it. Returns false if no custom entry exists.
        /// </summary>
        public async Task<bool> ReloadOriginalCustomSetting()
        {
            if (CurrentSettingViewModel.IsCustomSetting && !CurrentSettingViewModel.IsModelDirty)
            {
                return true;
            }

            if (!CurrentSettingViewModel.IsCustomSetting)
            {
                ILlpSettingViewModel customSetting = SettingsViewModelList.FirstOrDefault(x => x.IsCustomSetting);
                if (customSetting == null)
                {
                    return false;
                }

                CurrentSettingViewModel = customSetting;
            }

            return await UndoCurrentSetting();
        }

        #endregion ILlpSettingsListViewModel

        #region IDisposable

        /// <summary>
        /// The current entry is cleared before the entries are disposed. The handler is
        /// unsubscribed before Clear so that the Reset event raised by Clear does not re-query the
        /// command during teardown.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CurrentSettingViewModel = null;
                foreach (var setting in SettingsViewModelList)
                {
                    setting.Dispose();
                }

                AvailableAlgorithms = null;
                AvailableScanDensities = null;
                AvailableScanRates = null;

                SettingsViewModelList.CollectionChanged -= SettingsViewModelList_CollectionChanged;
                SettingsViewModelList.Clear();
            }

            base.Dispose(disposing);
        }

        #endregion IDisposable
    }
}
