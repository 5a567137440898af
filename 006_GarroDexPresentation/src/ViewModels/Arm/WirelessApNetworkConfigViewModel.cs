using Velnonor.Ux.DataModels;
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Core.ViewModels;
using GarroDex.Presentation.DataModels.Arm;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using Serilog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace GarroDex.Presentation.ViewModels.Arm
{
    /// <inheritdoc cref="TrackableViewModel{T}" />
    /// <summary>
    /// ViewModel Class which performs the connection / configurations with a velnonor wall-e module to switch between wifi modes
    /// </summary>
    public class WirelessApNetworkConfigViewModel : TrackableViewModel<WirelessApConfigurationModel>, INetworkConfigViewModel, INotifyDataErrorInfo
    {
        #region Private Members

        /// <summary>
        /// The service to show the busy indicator
        /// </summary>
        private readonly IBusyIndicatorService _busyIndicatorService;

        /// <summary>
        /// Prompt Manager Service
        /// </summary>
        private readonly IPromptManager _promptManager;

        /// <summary>
        /// The velnonor wall-e device
        /// </summary>
        private INetworkConfigurationUsbDevice _device;

        /// <summary>
        /// Validation errors per property
        /// </summary>
        private readonly Dictionary<string, ICollection<string>> _propertiesValidationErrors = new Dictionary<string, ICollection<string>>();

        /// <summary>
        /// The value if the Password is requested or not
        /// </summary>
        private bool _isPasswordRequested;

        /// <summary>
        /// The flag to know that configurations is loaded
        /// </summary>
        private bool _configurationsLoaded;

        /// <summary>
        /// The <see cref="ILogger" />
        /// </summary>
        private readonly ILogger _logger;

        #endregion

        #region Constructors

        /// <summary>
        /// Create an instance of <see cref="WirelessApNetworkConfigViewModel" />
        /// </summary>
        /// <param name="busyIndicatorService">Service to show the busy indicator</param>
        /// <param name="promptManager">Prompt Manager service</param>
        public WirelessApNetworkConfigViewModel(IBusyIndicatorService busyIndicatorService, IPromptManager promptManager)
        {
            _busyIndicatorService = busyIndicatorService;
            _promptManager = promptManager;
            _logger = Log.ForContext(GetType());
            Title = Resources.WifiApConfigTitle;
            BreadCrumbItems = new ObservableCollection<BreadCrumbItem> { new BreadCrumbItem { Description = Resources.WifiApConfigBreadCrumbTitle, IsChecked = true } };
            AvailableEncryptionTypes = new List<WiFiAPEncryption>
            {
                WiFiAPEncryption.None,
                WiFiAPEncryption.WPA3_256,
                WiFiAPEncryption.WPA3_128,
                WiFiAPEncryption.WPA2PSK,
                WiFiAPEncryption.Reserved
            };

            AvailablePasswordFormats = new List<WifiPasswordFormatType>
            {
                WifiPasswordFormatType.Ascii,
                WifiPasswordFormatType.Hex
            };

            // The exclusion text is read once at construction. Later changes to the stored setting
            // are not seen by this instance.
            NetworkSubnetExclusion = Settings.Default.WallENetworkSubnetExclusion;
            // A blank model is the starting baseline until values are loaded into it. Undo
            // compares against whatever OriginalModel holds at that time.
            SetOriginalModel(new WirelessApConfigurationModel());

            // Commands
            GoBackCommand = new RelayCommand(OnGoBack);
            EncryptionTypeChangedCommand = new RelayCommand<WiFiAPEncryption>(OnEncryptionTypeChanged);
            PasswordFormatChangedCommand = new RelayCommand<WifiPasswordFormatType>(OnPasswordFormatChanged);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Breadcrum menu items
        /// </summary>
        public ObservableCollection<BreadCrumbItem> BreadCrumbItems { get; private set; }

        /// <summary>
        /// The Flag to know that configurations is loaded
        /// </summary>
        public bool ConfigurationsLoaded
        {
            get => _configurationsLoaded;
            private set
            {
                _configurationsLoaded = value;
                NotifyOfPropertyChange(nameof(ConfigurationsLoaded));
            }
        }

        /// <summary>
        /// Network Subnet Exclusion
        /// </summary>
        public string NetworkSubnetExclusion { get; set; }

        /// <summary>
        /// Wi-Fi Access point Password
        /// </summary>
        public string Password
        {
            get => CurrentModel.Password;
            set
            {
                // Validation runs only when UpdateModelProperty reports a change, so assigning the
                // same value leaves existing errors as they are.
                if (UpdateModelProperty(OriginalModel.Password, CurrentModel.Password, value, newValue => CurrentModel.Password = newValue))
                {
                    ValidateNewSettingName(value);
                }
            }
        }

        /// <summary>
        /// The value if the Password is requested or not
        /// </summary>
        public bool IsPasswordRequested
        {
            get => _isPasswordRequested;
            private set
            {
                _isPasswordRequested = value;
                NotifyOfPropertyChange(() => IsPasswordRequested);
            }
        }

        /// <summary>
        /// The password format requested by WalleN, ASCII OR Hex Value
        /// </summary>
        public WifiPasswordFormatType PasswordFormat
        {
            get => CurrentModel.PasswordFormat;
            private set
            {
                // Unlike the other fields, the format is written to CurrentModel directly rather
                // than through UpdateModelProperty. Its change is therefore not tracked against
                // OriginalModel the way the other fields are.
                if (value == CurrentModel.PasswordFormat)
                {
                    return;
                }

                CurrentModel.PasswordFormat = value;
                NotifyOfPropertyChange(() => PasswordFormat);
            }
        }

        /// <summary>
        /// All available password Formats
        /// </summary>
        public List<WifiPasswordFormatType> AvailablePasswordFormats { get; protected set; }

        /// <summary>
        /// The encryption type
        /// </summary>
        public WiFiAPEncryption EncryptionType
        {
            get => CurrentModel.EncryptionType;
            private set
            {
                // Only the value is updated here. Password rules are reapplied by
                // OnEncryptionTypeChanged through UpdateEncryptionTypeRules, not by this setter.
                UpdateModelProperty(OriginalModel.EncryptionType, CurrentModel.EncryptionType, value, newValue => CurrentModel.EncryptionType = newValue);
            }
        }

        /// <summary>
        /// All Available Encryption Type
        /// </summary>
        public List<WiFiAPEncryption> AvailableEncryptionTypes { get; private set; }

        /// <summary>
        /// Wi-Fi Access point Client DHCP enable flag
        /// </summary>
        public bool IsDhcpEnable
        {
            get => CurrentModel.IsDhcpEnable;
            set => UpdateModelProperty(OriginalModel.IsDhcpEnable, CurrentModel.IsDhcpEnable, value, newValue => CurrentModel.IsDhcpEnable = newValue);
        }

        /// <summary>
        /// DHCP start range address
        /// </summary>
        public string DhcpRangeStartAddress
        {
            get => CurrentModel.DhcpRangeStartAddress;
            set
            {
                if (UpdateModelProperty(OriginalModel.DhcpRangeStartAddress, CurrentModel.DhcpRangeStartAddress, value, newValue => CurrentModel.DhcpRangeStartAddress = newValue))
                {
                    ValidateNewSettingName(value);
                }
            }
        }

        /// <summary>
        /// DHCP end range address
        /// </summary>
        public string DhcpRangeEndAddress
        {
            get => CurrentModel.DhcpRangeEndAddress;
            set
            {
                if (UpdateModelProperty(OriginalModel.DhcpRangeEndAddress, CurrentModel.DhcpRangeEndAddress, value, newValue => CurrentModel.DhcpRangeEndAddress = newValue))
                {
                    ValidateNewSettingName(value);
                }
            }
        }

        /// <summary>
        /// Gets and sets IpAddress from Wifi Access point ip address
        /// </summary>
        public string IpAddress
        {
            get => CurrentModel.IpAddress;
            set
            {
                if (UpdateModelProperty(OriginalModel.IpAddress, CurrentModel.IpAddress, value, newValue => CurrentModel.IpAddress = newValue))
                {
                    ValidateNewSettingName(value);
                }
            }
        }

        /// <summary>
        /// SubnetMask from Wifi Access point subnet address
        /// </summary>
        public string SubnetMask
        {
            get => CurrentModel.SubnetMask;
            set
            {
                if (UpdateModelProperty(OriginalModel.SubnetMask, CurrentModel.SubnetMask, value, newValue => CurrentModel.SubnetMask = newValue))
                {
                    ValidateNewSettingName(value);
                }
            }
        }

        /// <summary>
        /// Relay command return to main view
        /// </summary>
        public RelayCommand GoBackCommand { get; private set; }

        /// <summary>
        /// Relay Command for changes in the encryption type
        /// </summary>
        public RelayCommand<WiFiAPEncryption> EncryptionTypeChangedCommand { get; private set; }

        /// <summary>
        /// Relay Command for changes in the password format type
        /// </summary>
        public RelayCommand<WifiPasswordFormatType> PasswordFormatChangedCommand { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Start the configuration with the Network Config
        /// </summary>
        /// <param name="device">VELNONOR wall-e device</param>
        public async Task<bool> StartConfiguration(INetworkConfigurationUsbDevice device)
        {
            _device = device;

            // The read uses the variant of the helper that throws, so a timeout or device fault
            // propagates to the caller instead of returning false.
            var wiFiApModeStatus =
                await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _device.GetWiFiAPModeStatus());

            if (wiFiApModeStatus == null)
            {
                return false;
            }

            // The values the device reported become the baseline that undo returns to, and are
            // validated at once so their errors show and block saving. The device does not report
            // the password.
            SetOriginalModel(new WirelessApConfigurationModel
            {
                EncryptionType = wiFiApModeStatus.Encryption,
                IsDhcpEnable = wiFiApModeStatus.DHCP,
                DhcpRangeStartAddress = wiFiApModeStatus.DHCPRangeStartAddress,
                DhcpRangeEndAddress = wiFiApModeStatus.DHCPRangeEndAddress,
                IpAddress = wiFiApModeStatus.IPAddress,
                SubnetMask = wiFiApModeStatus.SubnetMask
            });
            ValidateAllProperties();
            ConfigurationsLoaded = true;
            return true;
        }
    
        /// <summary>
        /// Undo the changes made to the configuration
        /// </summary>
        public void UndoChangesBtn()
        {
            // Undo restores the baseline values, then revalidates, so error markers match the
            // restored fields rather than the discarded ones.
            UndoModelChanges();
            ValidateAllProperties();
        }

        /// <summary>
        /// Update the Isdhcp enable check box value
        /// </summary>
        /// <param name="isDhcpEnable">Is the dhcp enable flag value</param>
        public void UpdateIsDhcpEnable(bool isDhcpEnable)
        {
            // This returns early when nothing changes, which avoids flashing the busy indicator.
            if (IsDhcpEnable == isDhcpEnable)
            {
                return;
            }

            // The indicator is hidden in finally, so an exception during validation cannot leave
            // it showing.
            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                IsDhcpEnable = isDhcpEnable;
                if (IsDhcpEnable)
                {
                    // DHCP range errors only matter while DHCP is on. Turning it off clears them,
                    // and turning it back on re-checks the current values.
                    ValidateNewSettingName(DhcpRangeStartAddress, nameof(DhcpRangeStartAddress));
                    ValidateNewSettingName(DhcpRangeEndAddress, nameof(DhcpRangeEndAddress));
                }
                else
                {
                    ClearErrorsFromSetting(nameof(DhcpRangeStartAddress));
                    ClearErrorsFromSetting(nameof(DhcpRangeEndAddress));
                }
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Save btn that requests the module to change the config
        /// </summary>
        public async Task SaveBtn()
        {
            _logger.Information("Save Configuration");
            // HasErrors reflects the fields validated when the device values were loaded and as
            // they were edited since.
            if (HasErrors)
            {
                _logger.Error("Invalid fields");
                _promptManager.ShowPrompt(new Prompt(Resources.MessageBox_NetworkConfigurationHasErrors, PromptCategory.Error));
                return;
            }

            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                // The device call is bounded at 15000 ms, unlike the configured TaskWaitTimeoutMs
                // used when reading status. A false result and a thrown exception lead to the same
                // error prompt.
                if (await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() =>
                    _device.WiFiAPModeConfigure(Password, EncryptionType, IsDhcpEnable, DhcpRangeStartAddress,
                        DhcpRangeEndAddress, IpAddress, SubnetMask), 15000))
                {
                    // The current values become the new baseline only after the device accepts
                    // them, so a failed save can still be undone back to the last saved state.
                    UpdateModelChanges();
                    _promptManager.ShowPrompt(new Prompt(Resources.MessageBox_WifiAppConfigurationSaveSuccess, PromptCategory.Success));
                    return;
                }

                _logger.Error("An error occurred while updating Wireless to PC configurations.");
                _promptManager.ShowPrompt(new Prompt(Resources.MessageBox_WifiAppConfigurationErrorOnUpdate, PromptCategory.Error));
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "An error occurred while updating Wireless to PC configurations.");
                _promptManager.ShowPrompt(new Prompt(Resources.MessageBox_WifiAppConfigurationErrorOnUpdate, PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Btn to cancel the process
        /// </summary>
        public void CancelBtn()
        {
            Close();
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Method called when an encryption type changed
        /// </summary>
        private void OnEncryptionTypeChanged(WiFiAPEncryption encryptionType)
        {
            if (EncryptionType == encryptionType)
            {
                return;
            }

            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                EncryptionType = encryptionType;
                UpdateEncryptionTypeRules();
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Update the encryption type business rules (Validations and ui state changes)
        /// </summary>
        private void UpdateEncryptionTypeRules()
        {
            // With no encryption the password field is hidden and its errors are dropped, so a
            // leftover password error cannot block saving.
            if (EncryptionType == WiFiAPEncryption.None)
            {
                IsPasswordRequested = false;
                ClearErrorsFromSetting(nameof(Password));
                return;
            }

            IsPasswordRequested = true;
            ValidateNewSettingName(Password, nameof(Password));
        }

        /// <summary>
        /// Method called when an password format changed
        /// </summary>
        private void OnPasswordFormatChanged(WifiPasswordFormatType newPasswordFormat)
        {
            // The format is set before revalidating, because the hex rule in
            // ValidateNewSettingName reads PasswordFormat.
            PasswordFormat = newPasswordFormat;
            ValidateNewSettingName(Password, nameof(Password));
        }

        /// <summary>
        /// Method called when navigate back was called
        /// </summary>
        private void OnGoBack()
        {
            Close();
        }

        /// <summary>
        /// Validate All properties
        /// </summary>
        private void ValidateAllProperties()
        {
            // The password is validated only when encryption is on, and the DHCP range only when
            // DHCP is enabled. This matches the rules applied when those settings are toggled.
            if (EncryptionType != WiFiAPEncryption.None)
            {
                // As in UpdateEncryptionTypeRules, IsPasswordRequested follows the encryption
                // type.
                IsPasswordRequested = true;
                ValidateNewSettingName(Password, nameof(Password));
            }
            else
            {
                IsPasswordRequested = false;
                ClearErrorsFromSetting(nameof(Password));
            }

            if (IsDhcpEnable)
            {
                ValidateNewSettingName(DhcpRangeStartAddress, nameof(DhcpRangeStartAddress));
                ValidateNewSettingName(DhcpRangeEndAddress, nameof(DhcpRangeEndAddress));
            }
            else
            {
                ClearErrorsFromSetting(nameof(DhcpRangeStartAddress));
                ClearErrorsFromSetting(nameof(DhcpRangeEndAddress));
            }

            ValidateNewSettingName(IpAddress, nameof(IpAddress));
            ValidateNewSettingName(SubnetMask, nameof(SubnetMask));
        }

        /// <summary>
        /// Validate a new Setting Name
        /// </summary>
        /// <param name="newValue">New setting name</param>
        /// <param name="propertyName">Param Name (Used in case of field change)</param>
        private void ValidateNewSettingName(string newValue, [CallerMemberName] string propertyName = null)
        {
            ICollection<string> errors = new List<string>();
            // The pattern admits only hex digits and needs at least one, so it is applied only to
            // a non-empty password in hex format.
            var regEx = new System.Text.RegularExpressions.Regex("^[a-fA-F0-9]+$");
            switch (propertyName)
            {
                case nameof(Password):
                    if (string.IsNullOrEmpty(newValue))
                    {
                        errors.Add(Resources.WifiAuthentivationPasswordIsEmpty);
                        break;
                    }

                    // The hex check runs before the length check and breaks out, so a hex password
                    // with a bad character reports only that error, never a length error too.
                    if (PasswordFormat == WifiPasswordFormatType.Hex && !regEx.IsMatch(newValue))
                    {
                        errors.Add(Resources.WifiAuthentivationPasswordHexHasInvalidChars);
                        break;
                    }

                    // The length range is 8 to 64 characters inclusive and counts characters, not
                    // bytes. For example, a 7-character password fails and a 64-character hex
                    // string passes.
                    if (newValue.Length < 8 || newValue.Length > 64)
                    {
                        errors.Add(Resources.WifiAuthentivationPasswordLengthIsInvalid);
                    }

                    break;
                case nameof(DhcpRangeStartAddress):
                case nameof(DhcpRangeEndAddress):
                case nameof(SubnetMask):
                    string validationMessage = ValidateIpAddress(newValue);
                    if (!string.IsNullOrEmpty(validationMessage))
                    {
                        errors.Add(validationMessage);
                    }
                    break;
                case nameof(IpAddress):
                    string ipValidationMessage = ValidateIpAddress(newValue);
                    if (string.IsNullOrEmpty(ipValidationMessage))
                    {
                        if (!string.IsNullOrEmpty(NetworkSubnetExclusion))
                        {
                            // This is a plain substring test on the text, not a subnet comparison,
                            // so the exclusion matches anywhere in the address. It runs only once
                            // the address already has four non-empty dotted parts.
                            if (newValue.Contains(NetworkSubnetExclusion))
                            {
                                errors.Add(Resources.NetworkConfigurationIpAddressWithinReservedRange);
                            }
                        }

                        // A well-formed address inside the excluded range still gets exactly one
                        // error. A malformed address reports only its format error and skips the
                        // exclusion check.
                        break;
                    }

                    errors.Add(ipValidationMessage);
                    break;
            }

            // Each validation replaces the whole error list for that property. An empty result
            // removes the key, which keeps HasErrors equal to "any property has at least one
            // error".
            if (errors.Count > 0)
            {
                _propertiesValidationErrors[propertyName] = errors;
                RaiseErrorsChanged(propertyName);
            }
            else
            {
                ClearErrorsFromSetting(propertyName);
            }
        }

        /// <summary>
        /// Validate the ip address structure
        /// </summary>
        /// <param name="ipAddressNewValue">Ip address</param>
        /// <returns></returns>
        private string ValidateIpAddress(string ipAddressNewValue)
        {
            if (string.IsNullOrEmpty(ipAddressNewValue))
            {
                return Resources.NetworkConfigurationIpAddressCanNotBeEmpty;
            }

            // The check is only structural: four dot-separated, non-empty parts. Octet values and
            // digits are not checked, so "999.a.1.1" passes.
            var ipAddressItems = ipAddressNewValue.Split('.');
            if (ipAddressItems.Length != 4)
            {
                return Resources.NetworkConfigurationIpAddressIsInvalid;
            }

            // This catches empty parts from doubled or edge dots. For example, "10..0.1" splits
            // into four parts, one of them empty.
            if (ipAddressItems.Any(string.IsNullOrEmpty))
            {
                return Resources.NetworkConfigurationIpAddressHasEmptyFields;
            }

            // A null result means no error. Callers treat null or empty as valid.
            return null;
        }

        #endregion

        #region Implementation of INotifyDataErrorInfo

        /// <summary>
        /// Gets a value indicating whether this entity has validation errors.
        /// </summary>
        public bool HasErrors => _propertiesValidationErrors.Count > 0;

        /// <summary>
        /// Notifies when errors change so that the validation style of controls associated with this 
        /// view-model can be updated automatically.
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Called when errors change so that the validation style of controls associated with this 
        /// view-model can be updated automatically.
        /// </summary>
        private void RaiseErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            // HasErrors is derived from the dictionary, so it has to be re-raised every time an
            // entry is added or removed.
            NotifyOfPropertyChange(() => HasErrors);
        }

        /// <summary>
        /// Gets the validation errors for a specified setting or all errors.
        /// </summary>
        /// <param name="propertyName">Name of the setting to retrieve errors for.</param>
        /// <returns>Validation errors.</returns>
        public IEnumerable GetErrors(string propertyName)
        {
            // A null or empty name returns null rather than all errors, so entity-level error
            // queries always get nothing.
            if (string.IsNullOrEmpty(propertyName) ||
                !_propertiesValidationErrors.ContainsKey(propertyName))
            {
                return null;
            }

            return _propertiesValidationErrors[propertyName];
        }

        /// <summary>
        /// Clears errors for a specific model property
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        public void ClearErrorsFromSetting(string propertyName)
        {
            // Clearing a property with no errors raises no event, which avoids redundant
            // ErrorsChanged and HasErrors notifications.
            if (!_propertiesValidationErrors.ContainsKey(propertyName))
            {
                return;
            }

            _propertiesValidationErrors.Remove(propertyName);
            RaiseErrorsChanged(propertyName);
        }

        #endregion
    }
}
