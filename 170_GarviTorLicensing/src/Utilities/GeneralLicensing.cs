using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace GarviTor.Licensing.Utilities
{
    public static class GeneralLicensing
    {
        /// <summary>
        /// An identifier of this machine that a licence can be issued against: a hash of the machine
        /// name and the operating system's machine id, shown as four groups of four hex digits.
        /// </summary>
        public static string GetLicensingFingerprint()
        {
            string machineId = string.Empty;
            foreach (var path in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
            {
                try
                {
                    if (File.Exists(path))
                    {
                        machineId = File.ReadAllText(path).Trim();
                        break;
                    }
                }
                catch (Exception)
                {
                    // An unreadable id leaves the machine name alone to identify the machine.
                }
            }

            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName.ToUpperInvariant() + "|" + machineId));
            string hex = Convert.ToHexString(hash, 0, 8);
            return $"{hex.Substring(0, 4)}-{hex.Substring(4, 4)}-{hex.Substring(8, 4)}-{hex.Substring(12, 4)}";
        }
    }
}
