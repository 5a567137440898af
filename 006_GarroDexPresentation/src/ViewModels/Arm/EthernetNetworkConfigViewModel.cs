/*
 * Edits and saves the Ethernet LAN settings of a network-configuration USB device, tracking the
 * loaded values against the user's edits through the trackable base model. StartConfiguration must
 * run first: it stores the device and loads its current settings as the original model, which the
 * address properties then edit. Each change to an address is checked by ValidateNewSettingName,
 * which fills a per-property error map that WPF reads through INotifyDataErrorInfo. A
 * PropertyChanged handler decides whether saving is allowed, and SaveBtn runs further address
 * checks before sending the model to the device with a time limit.
 */
using Caliburn.Micro;
using Velnonor.Ux.DataModels;
using GarroDex.Interfaces;
using GarroDex.Presentation.DataModels.Arm;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Core.Patterns;
using GarroDex.Presentation.Services;
using Serilog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using GarroDex.Presentation.Core.ViewModels;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.ViewModels;
using System.Net;

namespace GarroDex.Presentation.ViewModels.Arm
{
    public class EthernetNetworkConfigViewModel : TrackableViewModel<NetworkConfigurationModel>, INetworkConfigViewModel, INotifyDataErrorInfo
    {
        private readonly IPromptManager _promptManager;
        private readonly IBusyIndicatorService _busyIndicatorService;
        private readonly GarroDexInterfaceFactory _garroDexInterfaceFactory;
        private readonly Serilog.ILogger _logger;
        private INetworkConfigurationUsbDevice _device;
        private bool _canSaveBtn;
        private bool _ethernetNetworkAvailable;
        /// <summary>
        /// Maps a property name to its current error messages; a key is present only while that
        /// property has at least one error, so HasErrors is simply whether the map is non-empty.
        /// </summary>
        private readonly Dictionary<string, ICollection<string>> _propertiesValidationErrors = new Dictionary<string, ICollection<string>>();

        public EthernetNetworkConfigViewModel(IPromptManager promptManager, IBusyIndicatorService busyIndicatorService, GarroDexInterfaceFactory garroDexInterfaceFactory)
        {
            _promptManager = promptManager;
            _busyIndicatorService = busyIndicatorService;
            _garroDexInterfaceFactory = garroDexInterfaceFactory;
            _logger = Log.ForContext(GetType());
            Title = Properties.Resources.EthernetNetworkConfigTitle;
            BreadCrumbItems = new ObservableCollection<BreadCrumbItem>
            {
                new BreadCrumbItem
                {
                    Description = Properties.Resources.EthernetNetworkConfigBreadCrumbTitle,
                    IsChecked = true
                }
            };

            GoBackCommand = new RelayCommand(CancelBtn);
            NetworkSubnetExclusion = Properties.Settings.Default.WallENetworkSubnetExclusion;
            SetOriginalModel(new NetworkConfigurationModel());
            // Recomputes CanSaveBtn on every property notification; the handler is detached in
            // OnDeactivate when the view closes.
            PropertyChanged += EthernetNetworkConfigViewModel_PropertyChanged;
        }

        public string DeviceSerialNumber
        {
            get
            {
                // Before StartConfiguration has stored a device this returns an empty string
                // instead of failing.
                if (_device != null)
                {
                    return _device.SerialNumber;
                }
                return string.Empty;
            }
        }

        public ObservableCollection<BreadCrumbItem> BreadCrumbItems { get; set; }
        public ICommand GoBackCommand { get; set; }
        public bool EthernetNetworkAvailable
        {
            get { return _ethernetNetworkAvailable; }
            private set
            {
                _ethernetNetworkAvailable = value;
                NotifyOfPropertyChange(() => EthernetNetworkAvailable);
            }
        }

        public IpConfigType EthernetIpConfigType
        {
            get => CurrentModel.IpConfig;
            set => UpdateModelProperty(OriginalModel.IpConfig, CurrentModel.IpConfig, value,
                newValue => CurrentModel.IpConfig = newValue,
                nameof(EthernetIpConfigType));
        }

        public string EthernetStaticIp
        {
            get => CurrentModel.Ip;
            set
            {
                // Validation runs only when UpdateModelProperty reports true; CallerMemberName
                // then supplies "EthernetStaticIp" as the error key, because the call sits inside
                // this property's setter.
                if (UpdateModelProperty(OriginalModel.Ip, CurrentModel.Ip, value,
                    newValue => CurrentModel.Ip = newValue,
                    nameof(EthernetStaticIp)))
                {
                    ValidateNewSettingName(value);
                }
            }
        }

        public string EthernetStaticSubnetMask
        {
            get => CurrentModel.SubnetMask;
            set
            {
                if (UpdateModelProperty(OriginalModel.SubnetMask, CurrentModel.SubnetMask, value,
                    newValue => CurrentModel.SubnetMask = newValue,
                    nameof(EthernetStaticSubnetMask)))
                {
                    ValidateNewSettingName(value);
                }
            }
        }

        public string EthernetStaticGateway
        {
            get => CurrentModel.Gateway;
            set
            {
                if (UpdateModelProperty(OriginalModel.Gateway, CurrentModel.Gateway, value,
                    newValue => CurrentModel.Gateway = newValue,
                    nameof(EthernetStaticGateway)))
                {
                    ValidateNewSettingName(value);
                }
            }
        }

        public string NetworkSubnetExclusion { get; set; }
        /// <summary>
        /// Resets the original model and marks Ethernet unavailable before querying, so a device
        /// without Ethernet LAN support, or one returning null info, leaves an empty model and
        /// still returns true; false is returned only when the device calls throw.
        /// </summary>
        public async Task<bool> StartConfiguration(INetworkConfigurationUsbDevice device)
        {
            _device = device;
            SetOriginalModel(new NetworkConfigurationModel());

            EthernetNetworkAvailable = false;
            try
            {
                var networkSupportsEthernet = _device.IsEthernetLANSupported();
                if (networkSupportsEthernet)
                {
                    var ethernetAddress = _device.GetEthernetLANInfo();
                    if (ethernetAddress != null)
                    {
                        // The mapped device info becomes the baseline that later edits are
                        // compared against and that UndoChangesBtn restores.
                        SetOriginalModel(SdkEntityMapper.Instance.Mapper.Map<IEthernetNetworkInfo, NetworkConfigurationModel>(ethernetAddress));
                        EthernetNetworkAvailable = true;
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "An error occurred while getting the current left ethernet network configuration.");
                return false;
            }

            return true;
        }

        public bool CanSaveBtn
        {
            get { return _canSaveBtn; }
            set
            {
                // Returning early on an unchanged value matters: raising the notification
                // re-enters the PropertyChanged handler, which sets this property again, and the
                // equality check ends that loop.
                if (value.Equals(_canSaveBtn))
                {
                    return;
                }

                _canSaveBtn = value;
                NotifyOfPropertyChange(() => CanSaveBtn);
            }
        }

        public async Task SaveBtn()
        {
            _logger.Information("Save Configurations");

            // Validation errors block saving only in static mode; in other modes stale errors on
            // the address fields are ignored.
            if ((IpConfigType)EthernetIpConfigType == IpConfigType.ICT_STATIC && HasErrors)
            {
                _promptManager.ShowPrompt(new Prompt(Properties.Resources.MessageBox_NetworkConfigurationHasErrors, PromptCategory.Error));
                return;
            }
            
            if(!"0.0.0.0".Equals(CurrentModel.Gateway))
            {
                IPAddress ethernetAddress;
                IPAddress subnetMask;
                IPAddress gateway;
                
                // If any of the three strings fails to parse, static mode stops here, while other
                // modes continue straight to the save.
                if (!IPAddress.TryParse(CurrentModel.Ip, out ethernetAddress) ||
                    !IPAddress.TryParse(CurrentModel.SubnetMask, out subnetMask) ||
                    !IPAddress.TryParse(CurrentModel.Gateway, out gateway))
                {
                    // Unreadable address fields block saving only in static mode.
                    if ((IpConfigType)EthernetIpConfigType == IpConfigType.ICT_STATIC)
                    {
                        _promptManager.ShowPrompt(new Prompt(Properties.Resources.MessageBox_NetworkConfigurationHasErrors, PromptCategory.Error));
                        return;
                    }
                }
                else if(!ethernetAddress.IsInSameSubnet(gateway, subnetMask))
                {
                    _promptManager.ShowPrompt(new Prompt(Properties.Resources.MessageBox_ErrorIpAndGatewayNotInSameSubnet, PromptCategory.Error));
                    return;                    
                }
            }

            // Shown before the try so that the finally block hides it on every exit path,
            // including the early returns and exceptions.
            _busyIndicatorService.ShowBusyIndicator();
            
            try
            {
                // The model is mapped onto a fresh interface object from the factory, which is
                // what the device call receives.
                var ethernetInfo = SdkEntityMapper.Instance.Mapper
                    .Map<NetworkConfigurationModel, IEthernetNetworkInfo>(CurrentModel,
                        _garroDexInterfaceFactory.CreateIEthernetNetworkInfo());

                // A false result and a thrown exception produce the same error prompt; only
                // success commits the edits through UpdateModelChanges, so a failed save keeps
                // them pending.
                if (await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _device.SetEthernetLANInfo(ethernetInfo), 15000)) 
                {
                    UpdateModelChanges();
                    _promptManager.ShowPrompt(new Prompt(Properties.Resources.MessageBox_NetworkConfigurationSaveSuccess, PromptCategory.Success));
                }
                else
                {
                    _logger.Error("An error occurred while updating Ethernet settings.");
                    _promptManager.ShowPrompt(new Prompt(Properties.Resources.EthernetNetworkConfig_ErrorUpdatingEthernetSettings, PromptCategory.Error));
                    return;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "An error occurred while updating Ethernet settings.");
                _promptManager.ShowPrompt(new Prompt(Properties.Resources.EthernetNetworkConfig_ErrorUpdatingEthernetSettings, PromptCategory.Error));
                return;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        public void UndoChangesBtn()
        {
            // Re-validates all three address fields afterwards so the error map matches the
            // restored values.
            UndoModelChanges(false);
            ValidateAllProperties();
        }

        public void CancelBtn()
        {
            this.Close();
        }
        
        void EthernetNetworkConfigViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Save is enabled when the IP mode itself changed, or when static mode is selected and
            // any other tracked property changed; in other modes, edits to the static fields alone
            // leave the button disabled.
            if (PropertiesChanged.Contains(nameof(EthernetIpConfigType)) ||
                    ((IpConfigType)EthernetIpConfigType == IpConfigType.ICT_STATIC &&
                     PropertiesChanged.Exists(x => !x.Equals(nameof(EthernetIpConfigType)))))
            {
                CanSaveBtn = true;
            }
            else
            {
                CanSaveBtn = false;
            }
        }

        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                // Only a real close unsubscribes; a deactivation without closing keeps the handler
                // attached for reactivation.
                PropertyChanged -= EthernetNetworkConfigViewModel_PropertyChanged;
            }
            base.OnDeactivate(close);
        }

        private void ValidateAllProperties()
        {
            // Property names are passed explicitly because CallerMemberName would otherwise record
            // the errors under "ValidateAllProperties".
            ValidateNewSettingName(EthernetStaticIp, nameof(EthernetStaticIp));
            ValidateNewSettingName(EthernetStaticSubnetMask, nameof(EthernetStaticSubnetMask));
            ValidateNewSettingName(EthernetStaticGateway, nameof(EthernetStaticGateway));
        }

        /// <summary>
        /// Builds at most one message per call, checking in order: empty value, then not exactly
        /// four dot-separated parts ("192.168.1" gives three), then an empty part ("192..1.1"),
        /// then the reserved-range test; the contents of each part are not checked here.
        /// </summary>
        private void ValidateNewSettingName(string newValue, [CallerMemberName] string propertyName = null)
        {
            ICollection<string> errors = new List<string>();
            if (string.IsNullOrEmpty(newValue))
            {
                errors.Add(Properties.Resources.NetworkConfigurationIpAddressCanNotBeEmpty);
            }
            else
            {
                var ipSegments = newValue.Split('.');
                if (ipSegments.Length != 4)
                {
                    errors.Add(Properties.Resources.NetworkConfigurationIpAddressIsInvalid);
                }
                else if (ipSegments.Any(string.IsNullOrEmpty))
                {
                    errors.Add(Properties.Resources.NetworkConfigurationIpAddressHasEmptyFields);
                }
                else if (nameof(EthernetStaticIp).Equals(propertyName) && !string.IsNullOrEmpty(NetworkSubnetExclusion) &&
                    newValue.Contains(NetworkSubnetExclusion))
                {
                    errors.Add(Properties.Resources.NetworkConfigurationIpAddressWithinReservedRange);
                }
            }

            if (errors.Count > 0)
            {
                // Replaces any earlier list for this property instead of appending to it.
                _propertiesValidationErrors[propertyName] = errors;

                RaiseErrorsChanged(propertyName);
            }
            else if (_propertiesValidationErrors.ContainsKey(propertyName))
            {
                _propertiesValidationErrors.Remove(propertyName);
                RaiseErrorsChanged(propertyName);
            }
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private void RaiseErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            // HasErrors is computed from the map, so it needs its own change notification whenever
            // an entry is added or removed.
            NotifyOfPropertyChange(() => HasErrors);
        }

        public IEnumerable GetErrors(string propertyName)
        {
            // Returns null for an empty name or a property without errors, which includes requests
            // for object-level errors.
            if (string.IsNullOrEmpty(propertyName) ||
                !_propertiesValidationErrors.ContainsKey(propertyName)) return null;
            return _propertiesValidationErrors[propertyName];
        }

        public bool HasErrors
        {
            get
            {
                return _propertiesValidationErrors.Count > 0;
            }
        }

    }
}
