using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Caliburn.Micro;
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Factories;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Messages;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using Serilog;

namespace GarroDex.Presentation.ViewModels.Probe;

public abstract class LaserLineBaseProbeViewModel<T> : ProbeBaseViewModel<T>, IHandle<LlpSettingChangedMessage>, IHelpContext
    where T : LaserLineProbeBaseModel, new()
{
    #region Fields

    private readonly IEventAggregator _eventAggregator;
    private ILlpSettingsListViewModel _settingsViewModel;
    private ImageSourceAdapter _previewImageSourceAdapter;
    private bool _isPreviewAreaExpanded;
    private ILaserLineProbeUpdate _informationModel;
    private readonly ILogger _logger;

    #endregion Fields

    #region Constructor

    protected LaserLineBaseProbeViewModel(IPromptManager promptManager, IValidationManager validationManager, IDeviceManager deviceManager, IViewModelsFactory viewModelFactory, IFileManager fileManager, IProbesManager probesManager, IBusyIndicatorService busyIndicatorService, IEventAggregator eventAggregator, ILlpManager llpManager)
        : base(promptManager, validationManager, deviceManager, viewModelFactory, fileManager, probesManager)
    {
        _eventAggregator = eventAggregator;
        BusyIndicatorService = busyIndicatorService;
        LlpManager = llpManager;
        _logger = Serilog.Log.ForContext(GetType());

        RangeFinderChangedCommand = new RelayCommand<bool>(OnRangeFinderChangedCommand);
        ShowVisibleLightChangedCommand = new RelayCommand<bool>(OnShowVisibleLightChangedCommand);
        PreviewAreaSizeChanged = new RelayCommand<Size>(OnPreviewAreaSizeChanged);
        PreviewAreaExpandedChangedCommand = new RelayCommand<bool>(OnPreviewAreaExpandedChanged);
    }

    #endregion Constructor

    #region Properties

    protected IBusyIndicatorService BusyIndicatorService { get; }

    protected ILlpManager LlpManager { get; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is connected.
    /// </summary>
    public override bool IsConnected
    {
        get => CurrentModel.IsConnected;
        set
        {
            CurrentModel.IsConnected = value;
            NotifyOfPropertyChange(() => IsConnected);
            // IsEditable depends on IsConnected, so both bindings are refreshed.
            NotifyOfPropertyChange(() => IsEditable);
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is editable.
    /// </summary>
    public override bool IsEditable => CurrentModel.IsProbeActive && CurrentModel.IsConnected;

    /// <summary>
    /// Gets the probe model.
    /// </summary>
    public string Model => CurrentModel.Model;

    /// <summary>
    /// Gets the probe a coefficient.
    /// </summary>
    public double A => CurrentModel.A;

    /// <summary>
    /// Gets the probe b coefficient.
    /// </summary>
    public double B => CurrentModel.B;

    /// <summary>
    /// Gets the probe c coefficient.
    /// </summary>
    public double C => CurrentModel.C;

    /// <summary>
    /// Gets or sets if the range finder is turned on.
    /// </summary>
    public bool RangeFinderOnOff
    {
        get => CurrentModel.RangeFinderOnOff;
        // Goes through UpdateModelProperty with the original value, unlike ShowVisibleLight, which
        // is written to the model directly and notified without that comparison.
        set => UpdateModelProperty(OriginalModel.RangeFinderOnOff, CurrentModel.RangeFinderOnOff, value, newValue => CurrentModel.RangeFinderOnOff = newValue);
    }

    /// <summary>
    /// Gets or sets if the visible light to show a preview image is turned on.
    /// </summary>
    public bool ShowVisibleLight
    {
        get => CurrentModel.ShowVisibleLight;
        set
        {
            CurrentModel.ShowVisibleLight = value;
            NotifyOfPropertyChange(() => ShowVisibleLight);
        }
    }

    /// <summary>
    /// Gets if the probe seat information is shown.
    /// </summary>
    public bool ShowSeat => CurrentModel.Seat != ProbeSeat.None;

    /// <summary>
    /// Gets the probe seat.
    /// </summary>
    public string Seat
    {
        get
        {
            return CurrentModel.Seat switch
            {
                ProbeSeat.Front => Resources.LabelProbeSeatFront,
                ProbeSeat.Top => Resources.LabelProbeSeatTop,
                _ => null
            };
        }
    }

    /// <summary>
    /// Gets the probe firmware version.
    /// </summary>
    public string FirmwareVersion => CurrentModel.FirmwareVersion;

    /// <summary>
    /// Gets the scan line average width.
    /// </summary>
    public int? AverageWidth => InformationModel?.AverageWidth;

    /// <summary>
    /// Gets the scan line cog count.
    /// </summary>
    public int? CogCount => InformationModel?.COGCount;

    /// <summary>
    /// Gets the frames per second on which the probe is functioning.
    /// </summary>
    public string FramesPerSecond => InformationModel == null || !(InformationModel.FramesPerSecond >= 0) ? null : InformationModel.FramesPerSecond.ToString("N2");

    /// <summary>
    /// Gets the available algorithms.
    /// </summary>
    public LlpScanAlgorithms[] AvailableAlgorithms => CurrentModel.AvailableAlgorithms;

    /// <summary>
    /// Gets if the preview area is expanded.
    /// </summary>
    public bool IsPreviewAreaExpanded
    {
        get => _isPreviewAreaExpanded;
        set
        {
            _isPreviewAreaExpanded = value;
            NotifyOfPropertyChange(() => IsPreviewAreaExpanded);
        }
    }

    /// <summary>
    /// Gets the preview image.
    /// </summary>
    public ImageSource PreviewImage => _previewImageSourceAdapter?.ImageSource;

    /// <summary>
    /// Gets the preview image width.
    /// </summary>
    public int PreviewImageWidth { get; private set; }

    /// <summary>
    /// Gets the preview image height.
    /// </summary>
    public int PreviewImageHeight { get; private set; }

    /// <summary>
    /// Gets the maximum preview image width.
    /// </summary>
    public int PreviewImageMaxWidth { get; private set; }

    /// <summary>
    /// Gets the maximum preview image height.
    /// </summary>
    public int PreviewImageMaxHeight { get; private set; }

    /// <summary>
    /// Gets the llp settings view model.
    /// </summary>
    public ILlpSettingsListViewModel SettingsViewModel
    {
        get => _settingsViewModel;
        set
        {
            _settingsViewModel = value;
            NotifyOfPropertyChange(() => SettingsViewModel);
        }
    }

    /// <summary>
    /// Gets the laser line probe information model with all the current values.
    /// </summary>
    public ILaserLineProbeUpdate InformationModel
    {
        get => _informationModel;
        private set
        {
            _informationModel = value;
            NotifyOfPropertyChange(() => InformationModel);
            NotifyOfPropertyChange(() => AverageWidth);
            NotifyOfPropertyChange(() => CogCount);
            NotifyOfPropertyChange(() => FramesPerSecond);
        }
    }

    /// <summary>
    /// Gets or sets the current custom setting.
    /// </summary>
    public LlpBaseSettingModel CustomSetting
    {
        get => CurrentModel.CustomSetting;
        set => UpdateModelProperty(OriginalModel.CustomSetting, CurrentModel.CustomSetting, value, newValue => CurrentModel.CustomSetting = newValue);
    }

    public RelayCommand<bool> RangeFinderChangedCommand { get; set; }
    public RelayCommand<bool> ShowVisibleLightChangedCommand { get; set; }

    /// <summary>
    /// Gets an action command to notify when the preview area size has been updated.
    /// </summary>
    public RelayCommand<Size> PreviewAreaSizeChanged { get; set; }

    /// <summary>
    /// Gets an action command to notify when the expander state of the preview area has been updated.
    /// </summary>
    public RelayCommand<bool> PreviewAreaExpandedChangedCommand { get; set; }

    #endregion Properties

    #region Methods

    public async Task SaveChanges()
    {
        // Validation runs before the pending-changes check, so invalid fields are reported even
        // when nothing would be saved.
        var isValidViewModel = ValidationManager.IsViewModelValid(this) && SettingsViewModel.IsCurrentSettingValid();
        if (isValidViewModel == false)
        {
            _logger.Error("Unable to save changes because of invalid fields.");
            PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_ProbEditSave_ValidationError, PromptCategory.Error, PromptInputType.Ok, true));
            return;
        }

        if (HasPendingChanges == false)
        {
            return;
        }

        // New probes are added and existing ones are updated; in both cases the original model is
        // committed and the custom setting refreshed only after the manager reports success.
        if (IsModelNew)
        {
            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                var isProbeAdded = await ProbesManager.AddNewProbe(CurrentModel);
                if (isProbeAdded)
                {
                    OnNewProbeAdded(CurrentModel.ProbeId, CurrentModel.OriginalName);
                    UpdateModelChanges();
                    SettingsViewModel?.UpdateCustomSetting();
                    PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_ProbNewSave_Success, PromptCategory.Success));
                }
                else
                {
                    _logger.Error("The probe was not saved.");
                    PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_ProbEditSave_Unsuccess, PromptCategory.Error, PromptInputType.Ok, true));
                }
            }
            catch (Exception e)
            {
                PromptManager.ShowPrompt(new Prompt(e.Message, PromptCategory.Error));
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }
        else
        {
            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                var result = await ProbesManager.UpdateProbe(CurrentModel);
                if (result)
                {
                    OnProbeEdited(CurrentModel.ProbeId, CurrentModel.OriginalName);
                    UpdateModelChanges();
                    SettingsViewModel?.UpdateCustomSetting();
                    PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_ProbEditSave_Success, PromptCategory.Success));
                }
                else
                {
                    _logger.Error("The probe was not saved.");
                    PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_ProbEditSave_Unsuccess, PromptCategory.Error, PromptInputType.Ok, true));
                }
            }
            catch (Exception e)
            {
                PromptManager.ShowPrompt(new Prompt(e.Message, PromptCategory.Error));
            }
            finally
            {
                BusyIndicatorService.HideBusyIndicator();
            }
        }
    }

    public async Task UndoChanges()
    {
        BusyIndicatorService.ShowBusyIndicator();

        try
        {
            // Settings are reloaded first and the probe properties are reverted second; the local
            // model is reverted only if both succeed, so it never claims an undo the device did
            // not apply.
            var result = await _settingsViewModel.ReloadOriginalCustomSetting();
            if (result == false)
            {
                return;
            }

            try
            {
                // A failure here is logged and not shown, and the busy indicator is still hidden
                // by the outer finally.
                result = await LlpManager.UndoLlpPropertiesChanges(OriginalModel, CurrentModel);
            }
            catch (Exception ex)
            {
                Log.ForContext(GetType()).Error(ex, "Error undoing changes");
                // Just in case it could be a problem on the restore the initial setting.
                result = false;
            }

            if (result == false)
            {
                return;
            }

            // Revert all changes made to the current probe data model.
            UndoModelChanges();
        }
        finally
        {
            BusyIndicatorService.HideBusyIndicator();
        }
    }

    /// <summary>
    /// Executed while the dialog is closing. This will be executed in the dispose method of the window.
    /// </summary>
    /// <param name="callBackHandler">Use this action to tell the window the result of the execution.</param>
    public override async void CanClose(Action<bool> callBackHandler)
    {
        // With no probe changes and valid fields, only unsaved list settings can still hold the
        // window open; the user confirms losing those.
        if (ValidationManager.IsViewModelValid(this) && HasPendingChanges == false)
        {
            if ((SettingsViewModel != null) && SettingsViewModel.HasPendingChanges())
            {
                var resultPrompt = await PromptManager.ShowPromptAsync(new Prompt(Resources.MessageBox_LlpEditCancelPendingSettings_ConfirmMessage, PromptCategory.Information, PromptInputType.YesNo, true));
                callBackHandler.Invoke(resultPrompt == PromptResult.Yes);
            }
            else
            {
                callBackHandler.Invoke(true);
            }

            return;
        }

        // Reached with pending changes or invalid fields; answering No keeps the window open and
        // changes nothing.
        var result = await PromptManager.ShowPromptAsync(new Prompt(Resources.MessageBox_ProbEditCancel_ConfirmMessage, PromptCategory.Information, PromptInputType.YesNo, true));
        if (result == PromptResult.No)
        {
            callBackHandler.Invoke(false);
            return;
        }

        if (IsEditable)
        {
            BusyIndicatorService.ShowBusyIndicator();

            // Only an editable probe (active and connected) has device-side properties that can be
            // reverted, so a disconnected probe closes without this step.
            Task<bool> undoTask = LlpManager.UndoLlpPropertiesChanges(OriginalModel, CurrentModel);
            await Task.WhenAny(undoTask);

            BusyIndicatorService.HideBusyIndicator();

            // Task.WhenAny waits for the undo without rethrowing its exception, so IsFaulted must
            // be checked before Result, which would throw on a faulted task.
            if (undoTask.IsFaulted || (undoTask.Result == false))
            {
                // Let's ask the user if he wants to continue and revert the changes
                result = await PromptManager.ShowPromptAsync(new Prompt(Resources.MessageBox_ProbEditRevertChangesError_ConfirmMessage, PromptCategory.Information, PromptInputType.YesNo, true));
                callBackHandler.Invoke(result == PromptResult.Yes);
                return;
            }
        }

        callBackHandler.Invoke(true);
    }

    protected virtual void OnLoadingPreviewImagesStarted()
    {
    }

    protected virtual void OnLoadingPreviewImagesStopped()
    {
    }

    protected async Task<bool> StartLoadingPreviewImages(bool showVisibleLight)
    {
        try
        {
            // The handler is attached only after preview is enabled, so a failed enable leaves no
            // handler attached and returns false for the caller to roll back.
            await LlpManager.EnablePreviewImageAsync(showVisibleLight);
            // A restart in the other light mode, while the preview runs, would attach it twice.
            LlpManager.OnPreviewImageUpdate -= _probesManager_OnPreviewImageUpdate;
            LlpManager.OnPreviewImageUpdate += _probesManager_OnPreviewImageUpdate;

            OnLoadingPreviewImagesStarted();

            return true;
        }
        catch (Exception e)
        {
            PromptManager.ShowPrompt(new Prompt(e.Message, PromptCategory.Error));
        }

        return false;
    }

    protected async Task<bool> StopLoadingPreviewImages()
    {
        try
        {
            // The current ShowVisibleLight value is passed so the same light mode that was enabled
            // is turned off.
            await LlpManager.DisablePreviewImageAsync(ShowVisibleLight);
            LlpManager.OnPreviewImageUpdate -= _probesManager_OnPreviewImageUpdate;

            OnLoadingPreviewImagesStopped();
            return true;
        }
        catch (Exception e)
        {
            PromptManager.ShowPrompt(new Prompt(e.Message, PromptCategory.Error));
        }

        return false;
    }

    private void _probesManager_OnPreviewImageUpdate(object sender, PreviewImageEventArgs e)
    {
        // Frames whose size differs from the adapter are dropped. For example, after a resize to
        // 500x300 the device may still send frames at the old size, and writing them into the
        // resized adapter would not match its buffer.
        if ((_previewImageSourceAdapter == null) ||
            (_previewImageSourceAdapter.WidthInPixels != e.ImageWidth) ||
            (_previewImageSourceAdapter.HeightInPixels != e.ImageHeight))
        {
            return;
        }

        _previewImageSourceAdapter.UpdateImage(e.ImageArray);
    }

    public void Handle(LlpSettingChangedMessage message)
    {
        if (IsEditable == false)
        {
            return;
        }

        // The model keeps the copy returned by Clone, not the instance carried by the message.
        // Updates are ignored while the probe is not editable.
        CustomSetting = (LlpBaseSettingModel)message.Setting.Clone();
    }

    /// <summary>
    /// Loads the settings list view model and its data.
    /// </summary>
    /// <returns></returns>
    protected virtual async Task<bool> LoadSettingsViewModel()
    {
        SettingsViewModel = ViewModelFactory.GetInstance<LlpSettingsListViewModel, ILlpSettingsListViewModel>();
        SettingsViewModel.AvailableAlgorithms = AvailableAlgorithms;
        SettingsViewModel.LlpManager = LlpManager;
        // The settings list is told whether the probe is editable and gets the current custom
        // setting; a failed load makes the caller's result false.
        var isLoaded = await SettingsViewModel.LoadData((ProbLlpType)CurrentModel.Type, CustomSetting, IsEditable);
        if (isLoaded == false)
        {
            return false;
        }

        return true;
    }

    private async void LlpManagerOnConnectionToLlpLost(object sender, EventArgs<string> e)
    {
        // Connection state is updated even when inactive, so IsEditable is correct when the view
        // is activated again.
        IsConnected = false;

        // Check if the view is the active one, if not ignore everything
        if (IsActive == false)
        {
            return;
        }

        // Scan updates are paused and the preview collapsed only for the active view, which also
        // owns the prompt.
        await DeviceManager.LlpDisableScanArmUpdateAsync();

        IsPreviewAreaExpanded = false;
        PromptManager.ShowPrompt(new Prompt(string.Format(Resources.MessageBox_LlpDisconnected, e.Parameter), PromptCategory.Error));
    }

    private async void LlpManagerOnConnectionToLlpRestored(object sender, EventArgs<string> e)
    {
        IsConnected = true;

        // Check if the view is the active one, if not ignore everything
        if (IsActive == false)
        {
            return;
        }

        await DeviceManager.LlpEnableScanArmUpdateAsync();

        PromptManager.ShowPrompt(new Prompt(string.Format(Resources.MessageBox_LlpReconnected, e.Parameter), PromptCategory.Information));
    }

    protected override async void OnActivate()
    {
        // Subscribing first lets setting messages that arrive during the following awaits be
        // handled.
        _eventAggregator.Subscribe(this);

        // Scan updates and the preview run only while the view is active and the probe is
        // editable; OnDeactivate undoes the same steps under the same condition.
        if (IsEditable)
        {
            await DeviceManager.LlpEnableScanArmUpdateAsync();

            if (IsPreviewAreaExpanded)
            {
                if (await StartLoadingPreviewImages(ShowVisibleLight) == false)
                {
                    IsPreviewAreaExpanded = false;
                }
            }
        }

        // Because this method is async void, the base activation runs only after the awaited
        // device calls finish.
        base.OnActivate();
    }

    protected override async void OnDeactivate(bool close)
    {
        // Unsubscribing first stops setting messages from changing the model while the device is
        // being shut down.
        _eventAggregator.Unsubscribe(this);

        if (IsEditable)
        {
            await DeviceManager.LlpDisableScanArmUpdateAsync();

            if (IsPreviewAreaExpanded)
            {
                await StopLoadingPreviewImages();
            }
        }

        base.OnDeactivate(close);
    }

    protected virtual void DeviceManagerOnLlpScanArmUpdate(object sender, EventArgs<ILaserLineProbeUpdate> e)
    {
        InformationModel = e.Parameter;
    }

    /// <summary>
    /// Sets the new ProbeModel for this view model
    /// </summary>
    /// <param name="probeModel">New Probe Model</param>
    /// <param name="deviceSerialNumber">SerialNumber for the new model</param>
    /// <returns>True if the probe could be assigned</returns>
    public override async Task<bool> SetCurrentProbe(ProbeBaseModel probeModel, string deviceSerialNumber)
    {
        if (probeModel is T newProbeModel)
        {
            SetOriginalModel(newProbeModel);
            // Preview and live updates exist only for an active, connected probe; the settings
            // list is loaded in every case.
            if (probeModel.IsProbeActive && probeModel.IsConnected)
            {
                PreviewImageMaxWidth = LlpHelper.PreviewImageWidthForCogCount(probeModel.Type);
                PreviewImageMaxHeight = LlpHelper.PreviewImageHeightForCogCount(probeModel.Type);
                PreviewImageWidth = PreviewImageMaxWidth;
                PreviewImageHeight = PreviewImageMaxHeight;
                // The adapter starts at the maximum size, which is also the initial requested
                // image size, so early frames pass the size check.
                _previewImageSourceAdapter = new ImageSourceAdapter(PreviewImageWidth, PreviewImageHeight, LlpHelper.PreviewImageDpiX, LlpHelper.PreviewImageDpiY, LlpHelper.PreviewImageFormat);

                try
                {
                    // Event handlers are attached only after LoadLlp succeeds. On failure the
                    // probe is marked disconnected, which makes it non-editable.
                    await LlpManager.LoadLlp(probeModel.SerialNumber);
                    LlpManager.LaserLineProbeUpdate += DeviceManagerOnLlpScanArmUpdate;
                    LlpManager.ConnectionToLlpLost += LlpManagerOnConnectionToLlpLost;
                    LlpManager.ConnectionToLlpRestored += LlpManagerOnConnectionToLlpRestored;

                    // The preview starts here only if the view is already active; otherwise
                    // OnActivate starts it because the area is marked expanded.
                    IsPreviewAreaExpanded = true;
                    if (IsActive)
                    {
                        if (await StartLoadingPreviewImages(ShowVisibleLight) == false)
                        {
                            IsPreviewAreaExpanded = false;
                        }
                    }
                }
                catch (Exception e)
                {
                    probeModel.IsConnected = false;
                    PromptManager.ShowPrompt(new Prompt(e.Message, PromptCategory.Error));
                }
            }

            var isSettingLoaded = await LoadSettingsViewModel();

            return isSettingLoaded;
        }

        return false;
    }

    /// <summary>
    /// Loads the necessary information when a new probe was selected.
    /// </summary>
    /// <param name="deviceSerialNumber"> </param>
    /// <param name="newProbeModel">New Probe Model</param>
    /// <returns>True if the necessary data could be retrieved</returns>
    public override async Task<bool> LoadNewProbeData(string deviceSerialNumber, ProbeBaseModel newProbeModel)
    {
        // The base result is not used; only the settings load decides the return value.
        await base.LoadNewProbeData(deviceSerialNumber, newProbeModel);

        var isSettingLoaded = await LoadSettingsViewModel();

        return isSettingLoaded;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The settings list is disposed and cleared so later checks of SettingsViewModel
            // against null skip it.
            if (SettingsViewModel != null)
            {
                SettingsViewModel.Dispose();
                SettingsViewModel = null;
            }

            LlpManager.LaserLineProbeUpdate -= DeviceManagerOnLlpScanArmUpdate;

            // To unsuscribe from the events.
            RangeFinderChangedCommand = null;
            ShowVisibleLightChangedCommand = null;
            PreviewAreaSizeChanged = null;
            PreviewAreaExpandedChangedCommand = null;

            if (LlpManager != null)
            {
                LlpManager.ConnectionToLlpLost -= LlpManagerOnConnectionToLlpLost;
                LlpManager.ConnectionToLlpRestored -= LlpManagerOnConnectionToLlpRestored;
                // This view model disposes the manager it was given, so the manager must not be
                // used elsewhere after Dispose.
                LlpManager.Dispose();
            }
            if (_previewImageSourceAdapter != null)
            {
                _previewImageSourceAdapter.Dispose();
                _previewImageSourceAdapter = null;
            }
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Private method to handle the range finder command execution.
    /// </summary>
    /// <param name="newRangeFinderValue">New value for the range finder.</param>
    private async void OnRangeFinderChangedCommand(bool newRangeFinderValue)
    {
        // The model is changed only after the device accepts the new value. On failure,
        // re-notifying makes the bound toggle return to the stored value.
        if (RangeFinderOnOff == newRangeFinderValue)
        {
            return;
        }

        try
        {
            await LlpManager.SetLlpRangeFinder(newRangeFinderValue);
            RangeFinderOnOff = newRangeFinderValue;
        }
        catch (Exception e)
        {
            PromptManager.ShowPrompt(new Prompt(e.Message, PromptCategory.Error));
            NotifyOfPropertyChange(() => RangeFinderOnOff); // To reset the view.
        }
    }

    /// <summary>
    /// Private method to handle the show visible light command execution.
    /// </summary>
    /// <param name="newShowVisibleLight">New value for the show visible light.</param>
    private async void OnShowVisibleLightChangedCommand(bool newShowVisibleLight)
    {
        if (ShowVisibleLight == newShowVisibleLight)
        {
            return;
        }

        // With the preview shown, the new light mode takes effect only if the preview restarts
        // with it. With the preview collapsed, only the value is stored, and it is used the next
        // time the preview starts.
        if (IsPreviewAreaExpanded)
        {
            if (await StartLoadingPreviewImages(newShowVisibleLight))
            {
                ShowVisibleLight = newShowVisibleLight;
                return;
            }
        }
        else
        {
            ShowVisibleLight = newShowVisibleLight;
            return;
        }

        NotifyOfPropertyChange(() => ShowVisibleLight); // To reset the view.
    }

    protected virtual void OnPreviewAreaChanged()
    {
    }

    /// <summary>
    /// Private method to handle the preview area size command execution.
    /// </summary>
    /// <param name="currentPreviewAreaSize">New preview area size.</param>
    private void OnPreviewAreaSizeChanged(Size currentPreviewAreaSize)
    {
        // The area size is clamped to the probe's maximum and truncated to whole pixels. For
        // example, with a maximum of 640, a width of 700.4 gives 640 and 500.7 gives 500.
        var imageWidth = currentPreviewAreaSize.Width <= PreviewImageMaxWidth ? (int)currentPreviewAreaSize.Width : PreviewImageMaxWidth;
        var imageHeight = currentPreviewAreaSize.Height <= PreviewImageMaxHeight ? (int)currentPreviewAreaSize.Height : PreviewImageMaxHeight;

        // Layout passes that end at the same pixel size are ignored, so the device and adapter are
        // not resized again for nothing.
        if ((PreviewImageWidth == imageWidth) && (PreviewImageHeight == imageHeight))
        {
            return;
        }

        PreviewImageWidth = imageWidth;
        PreviewImageHeight = imageHeight;
        // The device and the adapter are resized together so that incoming frames pass the size
        // check in the preview handler.
        LlpManager.UpdatePreviewImageSize(PreviewImageWidth, PreviewImageHeight);
        _previewImageSourceAdapter.UpdateImageSourceSize(imageWidth, imageHeight);
        NotifyOfPropertyChange(() => PreviewImage);
        OnPreviewAreaChanged();
    }

    /// <summary>
    /// Private method to handle the preview area expanded command execution.
    /// </summary>
    /// <param name="isPreviewAreaExpanded">New preview area expanded value.</param>
    private async void OnPreviewAreaExpandedChanged(bool isPreviewAreaExpanded)
    {
        if (IsPreviewAreaExpanded == isPreviewAreaExpanded)
        {
            return;
        }

        // The expanded state changes only if starting or stopping the stream succeeded; otherwise
        // the view is reset to the old state.
        var result = isPreviewAreaExpanded ? await StartLoadingPreviewImages(ShowVisibleLight) : await StopLoadingPreviewImages();
        if (result)
        {
            IsPreviewAreaExpanded = isPreviewAreaExpanded;
        }
        else
        {
            NotifyOfPropertyChange(() => IsPreviewAreaExpanded); // To reset the view.
        }
    }

    #endregion Methods

    #region IHelpContext Members

    /// <summary>
    /// The help system uses this key to pick the topic for this screen.
    /// </summary>
    public string HelpTopic => "LaserLineProbeSettings";

    #endregion IHelpContext Members
}
