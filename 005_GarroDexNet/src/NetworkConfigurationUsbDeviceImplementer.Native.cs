/*
 * Sends Bluetooth, Ethernet LAN and Wi-Fi commands and queries for one USB arm to the driver, with
 * the connection_id field as the first argument in every call. Commands return Command's bool, and
 * queries return whatever TryRead put in the out variable. Only the Wi-Fi scan list swaps null for
 * an empty array. For the interface-typed readings the type's default is null, so callers of
 * GetEthernetLANInfo and the Wi-Fi status getters should be ready for it. Command names come from
 * nameof, so renaming a method changes the command sent.
 */
using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// The calls this class hands to the native driver layer (the_api). Without an arm the driver
    /// carries out no command (false) and returns no reading (the type's default).
    /// </summary>
    internal partial class NetworkConfigurationUsbDeviceImplementer
    {
        public virtual bool EnableBluetooth(bool enabled)
        {
            return the_api.Command(nameof(EnableBluetooth), connection_id, enabled);
        }

        public virtual IEthernetNetworkInfo GetEthernetLANInfo()
        {
            IEthernetNetworkInfo value;
            the_api.TryRead(nameof(GetEthernetLANInfo), out value, connection_id);
            return value;
        }

        public virtual IWiFiAPModeStatus GetWiFiAPModeStatus()
        {
            IWiFiAPModeStatus value;
            the_api.TryRead(nameof(GetWiFiAPModeStatus), out value, connection_id);
            return value;
        }

        public virtual IWiFiClientModeStatus GetWiFiClientModeStatus()
        {
            IWiFiClientModeStatus value;
            the_api.TryRead(nameof(GetWiFiClientModeStatus), out value, connection_id);
            return value;
        }

        public virtual IWiFiNetwork[] GetWiFiNetworkScanResults()
        {
            IWiFiNetwork[] value;
            the_api.TryRead(nameof(GetWiFiNetworkScanResults), out value, connection_id);
            // A null list becomes an empty array, so a loop over the results needs no null check.
            return value ?? new IWiFiNetwork[0];
        }

        public virtual bool IsBluetoothEnabled()
        {
            bool value;
            the_api.TryRead(nameof(IsBluetoothEnabled), out value, connection_id);
            // false is returned both when Bluetooth is off and when no reading arrives; the other
            // Is… methods here work the same way.
            return value;
        }

        public virtual bool IsBluetoothSupported()
        {
            bool value;
            the_api.TryRead(nameof(IsBluetoothSupported), out value, connection_id);
            return value;
        }

        public virtual bool IsEthernetLANModeEnabled()
        {
            bool value;
            the_api.TryRead(nameof(IsEthernetLANModeEnabled), out value, connection_id);
            return value;
        }

        public virtual bool IsEthernetLANSupported()
        {
            bool value;
            the_api.TryRead(nameof(IsEthernetLANSupported), out value, connection_id);
            return value;
        }

        public virtual bool IsWiFiSupported()
        {
            bool value;
            the_api.TryRead(nameof(IsWiFiSupported), out value, connection_id);
            return value;
        }

        public virtual bool ScanForWiFiNetworks()
        {
            // Starting a scan and reading its list are separate calls; this returns only whether
            // the scan command was carried out.
            return the_api.Command(nameof(ScanForWiFiNetworks), connection_id);
        }

        public virtual bool SetEthernetLANInfo(IEthernetNetworkInfo networkInfo)
        {
            return the_api.Command(nameof(SetEthernetLANInfo), connection_id, networkInfo);
        }

        public virtual bool WiFiAPModeConfigure(string encryptionKey, WiFiAPEncryption encryption, bool dhcp, string dhcpRangeStartAddress, string dhcpRangeEndAddress, string staticIpAddress, string subnetMask)
        {
            // Seven values follow connection_id in parameter order. The dhcp flag, the DHCP range
            // and the static address are all sent together, and no choice between them is made
            // here.
            return the_api.Command(nameof(WiFiAPModeConfigure), connection_id, encryptionKey, encryption, dhcp, dhcpRangeStartAddress, dhcpRangeEndAddress, staticIpAddress, subnetMask);
        }

        public virtual bool WiFiAPModeDisable()
        {
            return the_api.Command(nameof(WiFiAPModeDisable), connection_id);
        }

        public virtual bool WiFiAPModeEnable()
        {
            return the_api.Command(nameof(WiFiAPModeEnable), connection_id);
        }

        public virtual bool WiFiClientModeConnect(string ssid, string ssidKey, SecurityType securityType, bool dhcp, string ipAddress, string subnetMask)
        {
            // Six values follow connection_id in parameter order, and the dhcp flag, ipAddress and
            // subnetMask are sent together whatever dhcp is.
            return the_api.Command(nameof(WiFiClientModeConnect), connection_id, ssid, ssidKey, securityType, dhcp, ipAddress, subnetMask);
        }

        public virtual bool WiFiClientModeDisconnect()
        {
            return the_api.Command(nameof(WiFiClientModeDisconnect), connection_id);
        }

        public virtual bool WiFiClientModeReconnect()
        {
            return the_api.Command(nameof(WiFiClientModeReconnect), connection_id);
        }

        public virtual bool WiFiClientModeSetDefaultValues(int timeout)
        {
            // timeout is passed as given, in whatever unit the driver uses; nothing here converts
            // it.
            return the_api.Command(nameof(WiFiClientModeSetDefaultValues), connection_id, timeout);
        }

        public virtual bool WiFiClientModeSetStaticAddress(string ipAddress, string subnetMask, int timeout)
        {
            return the_api.Command(nameof(WiFiClientModeSetStaticAddress), connection_id, ipAddress, subnetMask, timeout);
        }

        public virtual bool WiFiClientModeSetDhcpAddress(int timeout)
        {
            return the_api.Command(nameof(WiFiClientModeSetDhcpAddress), connection_id, timeout);
        }
    }
}
