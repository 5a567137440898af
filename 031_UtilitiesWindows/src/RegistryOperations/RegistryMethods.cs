/*
 * Reads one value from under HKEY_LOCAL_MACHINE, using the return value to report whether the
 * subkey could be opened.
 */
using Microsoft.Win32;

namespace UtilitiesWindows.RegistryOperations
{
    public static class RegistryMethods
    {

        public static bool TryGetLocalMachineRegistryKey(string subKey, string keyName, out object keyValue)
        {
            RegistryKey key;
            try
            {
                key = Registry.LocalMachine.OpenSubKey(subKey);
            }
            catch
            {
                keyValue = null;
                return false;
            }
            if (key != null)
            {
                // Returns true even when the value name is absent, and keyValue is then null.
                keyValue = key.GetValue(keyName);
                return true;
            }
            keyValue = null;
            return false;
        }
    }
}
