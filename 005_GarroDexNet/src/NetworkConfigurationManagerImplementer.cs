/*
 * Reads Bluetooth serial device details from the Windows registry and from a saved text file, and
 * lists the machine's serial ports. Two registry walkers each open a fixed HKLM root and go down
 * two levels of subkeys. Each pairs a device token with a service or friendly name, using the
 * small helpers below to parse key names and values. GetSavedBluetoothConnections builds Bluetooth
 * device records line by line from a file in the application data folder.
 */
namespace GarroDex.Net
{
    using System;
    using GarroDex.Interfaces;
    using System.Runtime.InteropServices;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Win32;
    using System.IO.Ports;

    internal partial class NetworkConfigurationManagerImplementer : INetworkConfigurationManager
    {
        private GarroDexApiSingleton the_api;

        private void ReadBluetoothDeviceList()
        {

        }

        /// <summary>
        /// Walks the LocalServices tree two levels deep. Each device key gives its ServiceName
        /// value and a token built from AssocBdAddr. Only keys with a non-empty token are added as
        /// (token, service name) tuples, and the name is null when that value is absent. A missing
        /// root key gives an empty list.
        /// </summary>
        private List<Tuple<string, string>> GetBluetoothDeviceNamesForWindows7()
        {
            var devices = new List<Tuple<string, string>>();
            string comname;
            string deviceToken;

            RegistryKey deviceKey = null;
            RegistryKey subKey = null;
            RegistryKey setupKey = null;
            // Get the setup data
            var setupKeyString = @"SYSTEM\CurrentControlSet\services\BTHPORT\Parameters\LocalServices";
            setupKey = Registry.LocalMachine.OpenSubKey(setupKeyString);
            if (setupKey == null)
            {
                return new List<Tuple<string, string>>(0);
            }


            var subKeys = setupKey.GetSubKeyNames();
            for (int k = 0; k<subKeys.Length; k++)
            {
                subKey = OpenSubKey(setupKey, subKeys[k]);
                if (subKey != null)
                {
                    var deviceKeys = subKey.GetSubKeyNames();
                    for (int i = 0; i < deviceKeys.Length; ++i)
                    {
                        deviceKey = OpenSubKey(subKey, deviceKeys[i]);
                        if (deviceKey != null)
                        {
                            comname = GetValue(deviceKey, "ServiceName");
                            deviceToken = GetDeviceToken(GetValue(deviceKey, "AssocBdAddr"));
                            if (!string.IsNullOrEmpty(deviceToken))
                            {
                                devices.Add(new Tuple<string, string>(deviceToken, comname));
                            }
                        }
                    }
                }
            }

            return devices;
        }


        /// <summary>
        /// Walks every instance key under every subkey of BTHENUM. Here the token comes from the
        /// instance key's own name and is paired with its FriendlyName value. Instances whose name
        /// has no non-empty part after an underscore are skipped, and a missing root key gives an
        /// empty list.
        /// </summary>
        private List<Tuple<string, string>> GetBluetoothDeviceNamesForWindows8()
        {
            var devices = new List<Tuple<string, string>>();
            string comname;
            string deviceToken;

            RegistryKey deviceKey = null;
            RegistryKey subKey = null;
            RegistryKey setupKey = null;
            // Get the setup data
            var setupKeyString = @"SYSTEM\CurrentControlSet\Enum\BTHENUM";
            setupKey = Registry.LocalMachine.OpenSubKey(setupKeyString);
            if (setupKey == null)
            {
                return new List<Tuple<string, string>>(0);
            }

            var subKeys = setupKey.GetSubKeyNames();
            for (int j = 0; j<subKeys.Length; j++)
            {
                subKey = OpenSubKey(setupKey, subKeys[j]);
                if (subKey != null)
                {
                    var deviceInstanceKeys = subKey.GetSubKeyNames();
                    for (int i = 0; i < deviceInstanceKeys.Length; ++i)
                    {
                        deviceKey = OpenSubKey(subKey, deviceInstanceKeys[i]);

                        if (deviceKey != null)
                        {
                            deviceToken = GetInstanceDeviceToken(deviceInstanceKeys[i]);
                            if (!string.IsNullOrEmpty(deviceToken))
                            {
                                comname = GetValue(deviceKey, "FriendlyName");
                                devices.Add(new Tuple<string, string>(deviceToken, comname));
                            }
                        }
                    }
                }
            }

            return devices;
        }

        /// <summary>
        /// Takes the text before the first underscore and returns its last ampersand-separated
        /// piece; "A&amp;B&amp;C_D" gives "C". A name with no underscore gives an empty string.
        /// </summary>
        private string GetDeviceName(string value)
        {
            var split = value.Split('_');
            if (split.Length <= 1)
            {
                return "";
            }
            var s = split[0];
            var devname = s.Split('&');
            int last_ind = devname.Length;

            if (last_ind == 0)
                return "";
            else
                return devname[last_ind-1];
        }

        /// <summary>
        /// Returns the segment between the first and second underscore; "X&amp;Y_Z_W" gives "Z". No
        /// underscore, or an empty segment as in "X__Z", gives an empty string, which the caller
        /// treats as no device.
        /// </summary>
        private string GetInstanceDeviceToken(string value)
        {
            var split = value.Split('_');
            if (split.Length <= 1)
            {
                return "";
            }
            var devname = split[1];
            if (String.IsNullOrEmpty(devname))
            {
                return "";
            }
            else
                return devname;
        }

        /// <summary>
        /// A null parent gives null instead of throwing, so callers can chain opens without
        /// checking each level. A subkey that does not exist also comes back as null.
        /// </summary>
        private RegistryKey OpenSubKey(RegistryKey key, string name)
        {
            if (key == null)
                return null;

            var baseName = key.Name.Replace(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\", "");

            return key.OpenSubKey(name);
        }


        /// <summary>
        /// Looks for any value name containing the requested text, then reads the value with
        /// exactly that name. A string comes back unchanged, and a byte array becomes upper-case
        /// hex pairs joined by hyphens: {0x13, 0x71} gives "13-71". Any other type, or no matching
        /// name, gives null.
        /// </summary>
        private string GetValue(RegistryKey key, string name)
        {
            var valueNames = key.GetValueNames();
            foreach (var valueName in valueNames)
            {
                if (valueName.Contains(name))
                {
                    var value = key.GetValue(name);
                    var text = value as string;
                    if (text != null)
                        return text;
                    var bytes = value as byte[];
                    if (bytes != null)
                        return BitConverter.ToString(bytes);
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Joins the first six hyphen-separated parts in reverse order, so
        /// "13-71-DA-7D-1A-00-00-00" becomes "001A7DDA7113". Parts past the sixth are dropped, and
        /// null, empty or fewer than six parts give null. Upper-casing first makes lower-case input
        /// produce the same token.
        /// </summary>
        private string GetDeviceToken(string value)
        {
            if (String.IsNullOrEmpty(value))
                return null;

            value = value.ToUpper();
            var split = value.Split('-');
            if (split.Length < 6)
                return null;
            return split[5] + split[4] + split[3] + split[2] + split[1] + split[0];
        }

        /// <summary>
        /// Reads PortName from the key's Device Parameters subkey. A missing subkey or value gives
        /// null, and a value that is not a string makes the cast throw.
        /// </summary>
        private string GetPortName(RegistryKey key)
        {
            var deviceParametersKey = OpenSubKey(key, "Device Parameters");
            if (deviceParametersKey == null)
                return null;

            var valueNames = deviceParametersKey.GetValueNames();
            foreach (var valueName in valueNames)
            {
                if (valueName.Contains("PortName"))
                {
                    return (string)deviceParametersKey.GetValue("PortName");
                }
            }
            return null;
        }

        internal NetworkConfigurationManagerImplementer(GarroDexApiSingleton api)
        {
            this.the_api = api;
        }

        internal NetworkConfigurationManagerImplementer()
        {
        }

        /// <summary>
        /// If the file cannot be opened, this returns an empty array instead of throwing.
        /// </summary>
        public virtual INetworkConfigurationBluetoothDevice[] GetSavedBluetoothConnections()
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            appData += "\\VelnonorBlueToothConfig\\VelnonorBlueToothConnect.txt";

            System.IO.StreamReader myFile = null;
            try
            {
                myFile = new System.IO.StreamReader(appData);
            }
            catch (Exception ex)
            {
                return new NetworkConfigurationBluetoothDeviceImplementer[0];
            }

            // Line one is the device count and line two the lines per device. Convert.ToInt32
            // turns a null line into 0, so an empty file gives an empty array.
            int NoBTdevices = Convert.ToInt32(myFile.ReadLine());
            int noValues = Convert.ToInt32(myFile.ReadLine());

            var devices = new INetworkConfigurationBluetoothDevice[NoBTdevices];
            for (int count = 0; count < NoBTdevices; count++)
            {
                var device = new NetworkConfigurationBluetoothDeviceImplementer(this.the_api);
                devices[count] = device;
                //BT MAC address
                String myLine = myFile.ReadLine();//IMPORTANT!!!!!!!! BT Mac Address not used at this point
                devices[count].SerialNumber = "";
                devices[count].ConnectionId = -1;
                // After the skipped first line, scans noValues - 1 lines. The line after a "****"
                // is an extra read the loop does not count, and it becomes COMPort if it contains
                // "COM". With noValues 3 and the lines "****", "COM5", "x", the port is COM5 and
                // three lines are used.
                for (int count2 = 0; count2 < (noValues - 1); count2++)
                {
                    myLine = myFile.ReadLine();
                    if (String.Compare(myLine, "****") == 0)
                    {
                        myLine = myFile.ReadLine();
                        if (myLine.Contains("COM"))
                        {
                            devices[count].COMPort = myLine;
                        }
                    }
                }

                //Reg value check
                string regReader;
                regReader = "checked";
                // Exactly "checked" sets the flag and anything else clears it. The file must hold
                // this line, since a null from ReadLine cannot be dereferenced.
                if ((myFile.ReadLine()).ToString() == regReader)
                {
                    devices[count].IsRegistryDefined = true;
                }
                else
                {
                    devices[count].IsRegistryDefined = false;
                }
            }

            myFile.Close();

            return devices;
        }

        /// <summary>
        /// Sets 115200 baud, 8 data bits, one stop bit, no parity and 5-second timeouts. It returns
        /// a status with the NOT_VALID flag and an empty response.
        /// </summary>
        public virtual IComPortConnectionStatus VerifyCOMPortConnection(String com_port)
        {
            SerialPort mySerialPort = new SerialPort(com_port);

            mySerialPort.BaudRate = 115200;
            mySerialPort.DataBits = 8;
            mySerialPort.StopBits = StopBits.One;
            mySerialPort.Parity = Parity.None;

            mySerialPort.ReadTimeout = 5000;
            mySerialPort.WriteTimeout = 5000;
            IComPortConnectionStatus return_status = new ComPortConnectionStatusImplementer();

            return_status.StatusFlag = ComPortConnectionFlags.NOT_VALID;
            return_status.Response = "";
            return return_status;
        }

        /// <summary>
        /// Returns the port names the framework reports for this machine, in no guaranteed order.
        /// </summary>
        public virtual String[] GetSerialPortList()
        {
            return SerialPort.GetPortNames();
        }

    }
}
