/*
 * Backs a diagnostics screen for the selected device. LoadConfigurations validates the device and
 * derives how many temperature rows to show. It then enables device updates, builds one
 * DiagnosticsTemperatureSensorViewModel per row and subscribes to update and connection events.
 * Only after that does it set WereConfigurationsLoaded, which OnDeactivate checks before
 * unsubscribing and disabling updates. Each update refreshes ArmInfo, the end-stop flags, every
 * temperature row and the button states, counting a press only when a button's bit goes from clear
 * to set. GenerateSupportData separately runs an external packager program behind the busy
 * indicator.
 */
using Velnonor.Ux.DataModels;
using GarroDex.Presentation.Core.ViewModels;
using GarroDex.Presentation.Attributes;
using GarroDex.Presentation.Views;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Services;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.Properties;
using Serilog;
using SimpleExec;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using GarroDex.Interfaces;

namespace GarroDex.Presentation.ViewModels.Arm
{
    [View(typeof(DeviceHeaderView), Context = "Header")]
    public class DiagnosticsViewModel : DialogViewModelBase, IHelpContext
    {
        private readonly IPromptManager _promptManager;
        private readonly IBusyIndicatorService _busyIndicatorService;
        private readonly IDeviceManager _deviceManager;

        /// <summary>
        /// Holds the latest device update and is null before the first one; the EndStop getters
        /// return false while it is null.
        /// </summary>
        private IGarroDexUpdate _armInfo;
        private int _deviceNumberOfTemperatureSensors;
        private int _deviceNumberOfEncoders;
        private string _deviceSerialNumber;
        private int _frontButtonCount;
        private int _backButtonCount;
        private int _touchButtonCount;
        /// <summary>
        /// Button bitmask from the last update whose mask differed from the one before. It starts
        /// at 0, so a button already held at the first update counts as one press.
        /// </summary>
        private int _previousButton;
        private bool _isFrontButtonPressed;
        private bool _isBackButtonPressed;
        private bool _isTouchButtonPressed;

        public DiagnosticsViewModel(IPromptManager promptManager, 
                                    IBusyIndicatorService busyIndicatorService,
                                    IDeviceManager deviceManager)
        {
            _promptManager = promptManager;
            _busyIndicatorService = busyIndicatorService;
            _deviceManager = deviceManager;;
            Title = Resources.DiagnosticsTitle;
            BreadCrumbItems = new ObservableCollection<BreadCrumbItem>
            {
                new BreadCrumbItem {Description = Resources.DiagnosticsBreadCrumbTitle, IsChecked = true}
            };
            Temperatures = new ObservableCollection<DiagnosticsTemperatureSensorViewModel>();
        }

        /// <summary>
        /// Becomes true only on the success path of LoadConfigurations, and gates the cleanup in
        /// OnDeactivate.
        /// </summary>
        public bool WereConfigurationsLoaded { get; private set; }

        public ObservableCollection<BreadCrumbItem> BreadCrumbItems { get; }

        public ObservableCollection<DiagnosticsTemperatureSensorViewModel> Temperatures { get; }

        #region Properties

        public IGarroDexUpdate ArmInfo
        {
            get
            {
                return _armInfo;
            }

            // Notifies without comparing values, so every update makes the bound end-stop flags
            // re-read the new EndStops.
            private set
            {
                _armInfo = value;
                NotifyOfPropertyChange("ArmInfo");
                NotifyOfPropertyChange(() => EndStop1);
                NotifyOfPropertyChange(() => EndStop2);
                NotifyOfPropertyChange(() => EndStop3);
                NotifyOfPropertyChange(() => EndStop4);
                NotifyOfPropertyChange(() => EndStop5);
                NotifyOfPropertyChange(() => EndStop6);
                NotifyOfPropertyChange(() => EndStop7);
            }
        }

        public int DeviceNumberOfTemperatureSensors
        {
            get { return _deviceNumberOfTemperatureSensors; }
            private set { Set(ref _deviceNumberOfTemperatureSensors, value); }
        }

        public int DeviceNumberOfEncoders
        {
            get { return _deviceNumberOfEncoders; }
            private set { Set(ref _deviceNumberOfEncoders, value); }
        }

        public string DeviceSerialNumber
        {
            get { return _deviceSerialNumber; }
            private set { Set(ref _deviceSerialNumber, value); }
        }

        /// <summary>
        /// Shift binds tighter than &amp;, so EndStopN tests bit N: EndStop1 masks 0x02 and
        /// EndStop7 masks 0x80. With EndStops 0x06, EndStop1 and EndStop2 are true and the rest
        /// false.
        /// </summary>
        public bool EndStop1 => ArmInfo != null && (ArmInfo.EndStops & 0x01 << 1) != 0;
        public bool EndStop2 => ArmInfo != null && (ArmInfo.EndStops & 0x01 << 2) != 0;
        public bool EndStop3 => ArmInfo != null && (ArmInfo.EndStops & 0x01 << 3) != 0;
        public bool EndStop4 => ArmInfo != null && (ArmInfo.EndStops & 0x01 << 4) != 0;
        public bool EndStop5 => ArmInfo != null && (ArmInfo.EndStops & 0x01 << 5) != 0;
        public bool EndStop6 => ArmInfo != null && (ArmInfo.EndStops & 0x01 << 6) != 0;
        public bool EndStop7 => ArmInfo != null && (ArmInfo.EndStops & 0x01 << 7) != 0;

        public bool IsFrontButtonPressed
        {
            get { return _isFrontButtonPressed; }
            private set { Set(ref _isFrontButtonPressed, value); }
        }

        public bool IsBackButtonPressed
        {
            get { return _isBackButtonPressed; }
            private set { Set(ref _isBackButtonPressed, value); }
        }

        public bool IsTouchButtonPressed
        {
            get { return _isTouchButtonPressed; }
            private set { Set(ref _isTouchButtonPressed, value); }
        }

        public int FrontButtonCount
        {
            get { return _frontButtonCount; }
            private set { Set(ref _frontButtonCount, value); }
        }

        public int BackButtonCount
        {
            get { return _backButtonCount; }
            private set { Set(ref _backButtonCount, value); }
        }

        public int TouchButtonCount
        {
            get { return _touchButtonCount; }
            private set { Set(ref _touchButtonCount, value); }
        }

        #endregion

        public string HelpTopic => "Diagnostics";

        /// <summary>
        /// Runs EventLogPackager.exe from the "VELNONOR Shared" folder under the 32-bit Common
        /// Program Files folder, keeping the busy indicator up until the process ends.
        /// </summary>
        public async Task GenerateSupportData()
        {
            await _busyIndicatorService.ShowBusyIndicatorAsync();
            try
            {
                await Command.RunAsync(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86), "VELNONOR Shared", "EventLogPackager.exe"));
            }
            catch (NonZeroExitCodeException exception)
            {
                // Only NonZeroExitCodeException is caught. Exit code 2 returns with no log or
                // prompt, while finally still hides the indicator; any other code is logged and
                // shown as an error prompt.
                if (exception.ExitCode == 2)
                {
                   return;
                }
                Log.ForContext<DiagnosticsViewModel>().Error(exception,
                                                             "Error generating support data: EventLogPackager.exe exited with exit code {ExitCode}", exception.ExitCode);
                await _promptManager.ShowPromptAsync(new Prompt(Resources.DiagnosticsErrorMessageUnableToGenerateData, PromptCategory.Error));
            }
            finally
            {
                await _busyIndicatorService.HideBusyIndicatorAsync();
            }
        }

        /// <summary>
        /// Returns true only after updates are enabled, the rows are built and the handlers are
        /// attached. It returns false when enabling reports false or when any exception occurs,
        /// which is shown as a prompt.
        /// </summary>
        public virtual async Task<bool> LoadConfigurations(string deviceSerialNumber, bool tryToConnectToDevice = false)
        {            
            _busyIndicatorService.ShowBusyIndicator();            
            try
            {
                Log.ForContext<DiagnosticsViewModel>().Information("Load Diagnostics");

                if (tryToConnectToDevice)
                {
                    await _deviceManager.SelectDevice(deviceSerialNumber);
                }

                _deviceManager.ValidateIfDeviceIsLoadedAndConnected(deviceSerialNumber);                

                DeviceNumberOfEncoders = _deviceManager.DeviceNumberOfEncoders;
                // WallE models show encoders plus two rows, GarroDexEdge a fixed 8, and other
                // models one row per encoder. For example, WallEHorizontal with 6 encoders gives
                // 8. The row constructor accepts only 1 to 9, so a larger count throws and ends up
                // in the catch below.
                DeviceNumberOfTemperatureSensors = _deviceManager.DeviceType == GarroDexModel.WallEHorizontal ||
                                                   _deviceManager.DeviceType == GarroDexModel.WallEHorizontalNoCounterWeight ||
                                                   _deviceManager.DeviceType == GarroDexModel.WallEVertical ||
                                                   _deviceManager.DeviceType == GarroDexModel.WallEVerticalNoCounterWeight ||
                                                   _deviceManager.DeviceType == GarroDexModel.WallEVerticalHorizontal
                                                       ? DeviceNumberOfEncoders + 2
                                                       : _deviceManager.DeviceType == GarroDexModel.GarroDexEdge ? 8 : DeviceNumberOfEncoders;                            

                // Returning here leaves WereConfigurationsLoaded false and no handlers attached;
                // finally still hides the busy indicator.
                if (!await _deviceManager.EnableGarroDexUpdateAsync())
                {
                    return false;
                }

                // Cleared first so loading again does not append duplicate rows.
                Temperatures.Clear();
                for (int i = 1; i <= DeviceNumberOfTemperatureSensors; ++i)
                {
                    Temperatures.Add(new DiagnosticsTemperatureSensorViewModel(_deviceManager.DeviceType, DeviceNumberOfEncoders, i));
                }

                // All three subscriptions happen before WereConfigurationsLoaded is set, which is
                // the condition OnDeactivate uses to remove them.
                _deviceManager.GarroDexUpdate += OnDeviceInfoUpdate;
                _deviceManager.ConnectionToSelectedDeviceLost += OnConnectionToSelectedDeviceLost;
                _deviceManager.ConnectionToSelectedDeviceRestored += OnConnectionToSelectedDeviceRestored;
                DeviceSerialNumber = deviceSerialNumber;

                WereConfigurationsLoaded = true;
                return true;
            }
            catch (Exception ex)
            {
                _promptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
            return false;
        }

        /// <summary>
        /// Resets only the counters. The pressed flags and _previousButton stay, so a button still
        /// held is not counted again until it is released and pressed.
        /// </summary>
        public void ClearCounts()
        {
            FrontButtonCount = 0;
            BackButtonCount = 0;
            TouchButtonCount = 0;
        }

        /// <summary>
        /// Cleanup runs only on close and only after a successful load. Because this is async void,
        /// disabling updates is awaited after base.OnDeactivate has already returned.
        /// </summary>
        protected override async void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);

            if (close && WereConfigurationsLoaded)
            {
                _deviceManager.ConnectionToSelectedDeviceLost -= OnConnectionToSelectedDeviceLost;
                _deviceManager.ConnectionToSelectedDeviceRestored -= OnConnectionToSelectedDeviceRestored;
                _deviceManager.GarroDexUpdate -= OnDeviceInfoUpdate;
                await _deviceManager.DisableGarroDexUpdateAsync();
            }
        }

        /// <summary>
        /// Re-enables device updates after a reconnect even when the screen is inactive; only the
        /// reconnect prompt depends on IsActive. Failures are shown as prompts, and finally hides
        /// the busy indicator.
        /// </summary>
        private async void OnConnectionToSelectedDeviceRestored(object sender, Core.Interfaces.EventArgs<string> deviceSerialNumber)
        {
            if (IsActive)
            {
                _promptManager.ShowPrompt(new Prompt(string.Format(Resources.MessageBox_DeviceReconnected, deviceSerialNumber.Parameter), PromptCategory.Information));
            }
            try
            {
                await _deviceManager.EnableGarroDexUpdateAsync();
            }
            catch (Exception ex)
            {
                _promptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        private void OnConnectionToSelectedDeviceLost(object sender, Core.Interfaces.EventArgs<string> deviceSerialNumber)
        {
            if (IsActive)
            {
                _promptManager.ShowPrompt(new Prompt(string.Format(Resources.MessageBox_DeviceDisconnected, deviceSerialNumber.Parameter), PromptCategory.Error));
            }
        }

        /// <summary>
        /// Updates arriving while the busy indicator is visible are dropped, for example during
        /// LoadConfigurations or GenerateSupportData.
        /// </summary>
        private void OnDeviceInfoUpdate(object sender, Core.Interfaces.EventArgs<IGarroDexUpdate> e)
        {
            if (_busyIndicatorService.IsBusyIndicatorVisible)
            {
                return;
            }

            ArmInfo = e.Parameter;

            foreach (DiagnosticsTemperatureSensorViewModel diagnosticsTemperature in Temperatures)
            {
                diagnosticsTemperature.Update(ArmInfo);
            }

            // In the button mask, bit 0x01 is back, 0x02 is front and 0x04 is touch; the pressed
            // flags follow the current mask on every update.
            int count = e.Parameter.Buttons;
            IsBackButtonPressed = (count & 0x01) == 0x01;
            IsFrontButtonPressed = (count & 0x02) == 0x02;
            IsTouchButtonPressed = (count & 0x04) == 0x04;

            // An identical mask cannot contain a new press, so counting and storing are skipped.
            if (count == _previousButton)
            {
                return;
            }

            // Counts clear-to-set transitions. If the previous mask was 0x00 and the current one
            // is 0x03, back and front each go up by one. Then 0x01 adds nothing and stores 0x01,
            // and a later 0x03 adds one more front press.
            if (IsBackButtonPressed && (_previousButton & 0x01) != 0x01)
            {
                ++BackButtonCount;
            }

            if (IsFrontButtonPressed && (_previousButton & 0x02) != 0x02)
            {
                ++FrontButtonCount;
            }

            if (IsTouchButtonPressed && (_previousButton & 0x04) != 0x04)
            {
                ++TouchButtonCount;
            }

            // Stored only when the mask changed, since identical masks returned earlier.
            _previousButton = count;
        }
    }
}
