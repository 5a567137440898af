/*
 * Hands out a new implementation object for each GarroDex interface on every call, with nothing
 * cached. The constructor builds one shared GarroDexApiSingleton and a table of 32 more, so it has
 * to finish before any Create method is used. Most update, settings and network configuration
 * objects get the shared instance. Per-arm managers get the table entry chosen by
 * VerifySerialNumber. A few get the factory itself, and plain data objects get no argument.
 * Objects from the same factory that take an API instance therefore talk to the same instance
 * rather than each holding its own.
 */
using System;
using GarroDex.Interfaces;

namespace GarroDex
{
    public partial class GarroDexInterfaceFactory
    {
        /// <summary>
        /// Passed by reference to each created object that needs the general API, so all of them
        /// use this one instance.
        /// </summary>
        internal Net.GarroDexApiSingleton the_api;
        /// <summary>
        /// One API instance per arm slot, indexed 0 through 31. The index returned by
        /// VerifySerialNumber selects the slot, so any index other than -1 must fall in that range
        /// or the array access throws IndexOutOfRangeException.
        /// </summary>
        internal Net.GarroDexApiSingleton[] the_api_arms;
        public GarroDexInterfaceFactory()
        {
            the_api = new Net.GarroDexApiSingleton();
            the_api_arms = new Net.GarroDexApiSingleton[32];

			int i;
            // The slots are filled here, at construction, so a lookup by index never meets a null
            // entry. The bound 31 matches the array length of 32.
            for (i = 0; i <= 31; i++)
            {
                the_api_arms[i] = new Net.GarroDexApiSingleton();
            }
        }

        public IGarroDexManager CreateIGarroDexManager()
        {
            // Receives the factory itself. Through the internal fields it can reach both the
            // shared instance and the per-arm table.
            return new Net.GarroDexManagerImplementer(this);
        }

        public ITemperatureDataHistory CreateITemperatureDataHistory()
        {
            return new Net.TemperatureDataHistoryImplementer();
        }
        public IProbesList CreateIProbesList()
        {
            // Like the manager, the probe list gets the whole factory rather than a single API
            // instance.
            return new Net.ProbesListImplementer(this);
        }

        public IImageUpdate CreateImageUpdate()
        {
            // The image, cog, scan-arm, GarroDex, eight-axis and probe-changed update objects
            // below are all built over the shared instance, not a per-arm one.
            return new Net.ImageUpdateImplementer(the_api);
        }
        public IGarroDexSynchronizedCogPoint CreateIGarroDexSynchronizedCogPoint()
        {
            return new Net.GarroDexApiSynchronizedCogPointImplementer();
        }
        public IVelnonorImagePoint CreateIVelnonorImagePoint()
        {
            return new Net.VelnonorImagePointImplementer();
        }

        public ICogUpdate CreateICogUpdate()
        {
            return new Net.CogUpdateImplementer(the_api);
        }
        /// <summary>
        /// Returns the ILaserLineProbeUpdate interface, built by the scan-arm update implementer
        /// over the shared API instance.
        /// </summary>
        public ILaserLineProbeUpdate CreateIVelnonorScanArmUpdate()
        {
            return new Net.VelnonorScanArmUpdateImplementer(the_api);
        }
        public IGarroDexUpdate CreateIGarroDexUpdate()
        {
            return new Net.GarroDexUpdateImplementer(the_api);
        }

        public IVelnonorEightAxisUpdate CreateIVelnonorEightAxisUpdate()
        {
            return new Net.VelnonorEightAxisUpdateImplementer(the_api);
        }

        public ILaserLineProbeSettings CreateILaserLineProbeSettings()
        {
            // Laser line probe settings also use the shared instance, so they need no serial
            // number.
            return new Net.LaserLineProbeSettingsImplementer(the_api);
        }
        public IProbe CreateIProbe()
        {
            // A probe built here starts with its own default active compensation record, created
            // inside its constructor.
            return new Net.ProbeImplementer();
        }

        public IProbeCompensationLog CreateIProbeCompensationLog()
        {
            // The compensation log gets the factory, like the manager and the probe list.
            return new Net.ProbeCompensationLogImplementer(this);
        }
        public IProbeCompensation CreateIProbeCompensation()
        {
            return new Net.ProbeCompensationImplementer();
        }

        public IProbeChangedUpdate CreateIProbeChangedUpdate()
        {
            return new Net.ProbeChangedUpdateImplementer(the_api);
        }

        public IErrorMessageDebugUpdate CreateIErrorMessageDebugUpdate()
        {
            // Built without an API instance, unlike the other update objects in this factory.
            return new Net.ErrorMessageDebugUpdateImplementer();
        }
        /// <summary>
        /// VerifySerialNumber returns the arm's slot index, or -1 when no connection matches. A
        /// manager is only built for a connected arm. Otherwise an ArgumentException names
        /// garroDexSerialNumber as the bad parameter.
        /// </summary>
        public ILevelManager CreateILevelManager(String garroDexSerialNumber)
        {
            int arm_index;
            arm_index = VerifySerialNumber(garroDexSerialNumber);
            if (arm_index != -1)
            {
                // The manager is bound to that arm's own API instance, not the shared one, so
                // managers for two different serial numbers use separate instances.
                return new Net.LevelManagerImplementer(the_api_arms[arm_index]);
            }
            else
            {
                // Each of these per-arm factories starts its message with its own method name, so
                // the failing call can be told apart from the message alone.
                throw (new System.ArgumentException("CreateILevelManager - No connection exists for that GarroDex. Use an actively connected GarroDex serial number.", "garroDexSerialNumber"));
            }
        }
        public ITiltManager CreateITiltManager(String garroDexSerialNumber)
        {
            int arm_index;
            // Same lookup-then-bind pattern as CreateILevelManager. An unknown serial number
            // throws rather than returning null.
            arm_index = VerifySerialNumber(garroDexSerialNumber);
            if (arm_index != -1)
            {
                return new Net.TiltManagerImplementer(the_api_arms[arm_index]);
            }
            else
            {
                throw (new System.ArgumentException("CreateITiltManager - No connection exists for that GarroDex. Use an actively connected GarroDex serial number.", "garroDexSerialNumber"));
            }
        }

        public IBaseDeflectionManager CreateIBaseDeflectionManager(String garroDexSerialNumber)
        {
            int arm_index;
            // The lookup runs again on every call, so a serial number that was valid earlier is
            // checked against the connections as they are at this moment.
            arm_index = VerifySerialNumber(garroDexSerialNumber);
            if (arm_index != -1)
            {
                return new Net.BaseDeflectionManagerImplementer(the_api_arms[arm_index]);
            }
            else
            {
                throw (new System.ArgumentException("CreateIBaseDeflectionManager - No connection exists for that GarroDex. Use an actively connected GarroDex serial number.", "garroDexSerialNumber"));
            }
        }
        public IUserCompensationManager CreateIUserCompensationManager(String garroDexSerialNumber)
        {
            int arm_index;
            // Each successful call returns a new manager, but all managers for one serial number
            // share that slot's API instance.
            arm_index = VerifySerialNumber(garroDexSerialNumber);
            if (arm_index != -1)
            {
                return new Net.UserCompensationManagerImplementer(the_api_arms[arm_index]);
            }
            else
            {
                throw (new System.ArgumentException("CreateIUserCompensationManager - No connection exists for that GarroDex. Use an actively connected GarroDex serial number.", "garroDexSerialNumber"));
            }
        }
        public ISpatManager CreateISpatManager(String garroDexSerialNumber)
        {
            int arm_index;
            arm_index = VerifySerialNumber(garroDexSerialNumber);
            if (arm_index != -1)
            {
                return new Net.SpatManagerImplementer(the_api_arms[arm_index]);
            }
            else
            {
                throw (new System.ArgumentException("CreateISpatManager - No connection exists for that GarroDex. Use an actively connected GarroDex serial number.", "garroDexSerialNumber"));
            }
        }
        public ISpatReport CreateISpatReport()
        {
            // The report is created with no API instance and no serial number check.
            return new Net.SpatReportImplementer();
        }
        public ILaserLineProbePlaneCompensationManager CreateILaserLineProbePlaneCompensationManager(String garroDexSerialNumber)
        {
            int arm_index;
            // The plane, sphere and hole compensation managers below follow the same check,
            // throwing ArgumentException when the returned index is -1.
            arm_index = VerifySerialNumber(garroDexSerialNumber);
            if (arm_index != -1)
            {
                return new Net.LlpPlaneCompensationManagerImplementer(the_api_arms[arm_index]);
            }
            else
            {
                throw (new System.ArgumentException("CreateILaserLineProbePlaneCompensationManager - No connection exists for that GarroDex. Use an actively connected GarroDex serial number.", "garroDexSerialNumber"));
            }
        }
        public IHardProbePlaneCompensationManager CreateIHardProbePlaneCompensationManager(String garroDexSerialNumber)
        {
            int arm_index;
            arm_index = VerifySerialNumber(garroDexSerialNumber);
            if (arm_index != -1)
            {
                return new Net.HardProbePlaneCompensationManagerImplementer(the_api_arms[arm_index]);
            }
            else
            {
                throw (new System.ArgumentException("CreateIHardProbePlaneCompensationManager - No connection exists for that GarroDex. Use an actively connected GarroDex serial number.", "garroDexSerialNumber"));
            }
        }
        public ISphereCompensationManager CreateISphereCompensationManager(String garroDexSerialNumber)
        {
            int arm_index;
            arm_index = VerifySerialNumber(garroDexSerialNumber);
            if (arm_index != -1)
            {
                return new Net.SphereCompensationManagerImplementer(the_api_arms[arm_index]);
            }
            else
            {
                throw (new System.ArgumentException("CreateISphereCompensationManager - No connection exists for that GarroDex. Use an actively connected GarroDex serial number.", "garroDexSerialNumber"));
            }
        }
        public IHoleCompensationManager CreateIHoleCompensationManager(String garroDexSerialNumber)
        {
            int arm_index;
            arm_index = VerifySerialNumber(garroDexSerialNumber);
            if (arm_index != -1)
            {
                return new Net.HoleCompensationManagerImplementer(the_api_arms[arm_index]);
            }
            else
            {
                throw (new System.ArgumentException("CreateIHoleCompensationManager - No connection exists for that GarroDex. Use an actively connected GarroDex serial number.", "garroDexSerialNumber"));
            }
        }
        public ISphereCompensationValidation CreateISphereCompensationValidation()
        {
            // Validation and plane info objects take no API instance.
            return new Net.SphereCompensationValidationImplementer();
        }
        public IPlaneInfo CreateIPlaneInfo()
        {
            return new Net.PlaneInfoImplementer();
        }
        public INetworkConfigurationManager CreateINetworkConfigurationManager()
        {
            // The network configuration objects here and below all use the shared API instance, so
            // none of them needs a serial number.
            return new Net.NetworkConfigurationManagerImplementer(the_api);
        }
        public IComPortConnectionStatus CreateIComPortConnectionStatus()
        {
            return new Net.ComPortConnectionStatusImplementer();
        }
        public INetworkConfigurationBluetoothDevice CreateINetworkConfigurationBluetoothDevice()
        {
            return new Net.NetworkConfigurationBluetoothDeviceImplementer(the_api);
        }
        public INetworkConfigurationWiFiDevice CreateINetworkConfigurationWiFiDevice()
        {
            return new Net.NetworkConfigurationWiFiDeviceImplementer(the_api);
        }
        public INetworkConfigurationEthernetDevice CreateINetworkConfigurationEthernetDevice()
        {
            return new Net.NetworkConfigurationEthernetDeviceImplementer(the_api);
        }
        public INetworkConfigurationUsbDevice CreateINetworkConfigurationUsbDevice()
        {
            return new Net.NetworkConfigurationUsbDeviceImplementer(the_api);
        }
        public INetworkConfigurationHostAdapter CreateINetworkConfigurationHostAdapter()
        {
            return new Net.NetworkConfigurationHostAdapterImplementer(the_api);
        }
        public INetworkSecurity CreateINetworkSecurity()
        {
            // Network security is built over the shared instance as well.
            return new Net.NetworkSecurityImplementer(the_api);
        }
        public IWiFiAPModeStatus CreateIWiFiAPModeStatus()
        {
            // The status and info objects from here to the end are constructed without any API
            // instance.
            return new Net.WiFiAPModeStatusImplementer();
        }
        public IWiFiClientModeStatus CreateIWiFiClientModeStatus()
        {
            return new Net.WiFiClientModeStatusImplementer();
        }
        public IWiFiNetwork CreateIWiFiNetwork()
        {
            return new Net.WiFiNetworkImplementer();
        }
        public IEthernetNetworkInfo CreateIEthernetNetworkInfo()
        {
            return new Net.EthernetNetworkInfoImplementer();
        }
    }
}
