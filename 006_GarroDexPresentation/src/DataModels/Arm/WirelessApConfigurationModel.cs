/*
 * Holds the settings for the arm's wireless access point: password and its format, encryption,
 * DHCP range and addressing. Clone copies each member into a new instance, so edits to the copy do
 * not change the original object's members.
 */
using System;
using GarroDex.Interfaces;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.DataModels.Arm
{
    public class WirelessApConfigurationModel : ICloneable
    {
        public string Password { get; set; }

        /// <summary>
        /// This is a public field, not a property like the other members, but Clone still copies
        /// it.
        /// </summary>
        public WifiPasswordFormatType PasswordFormat;

        public WiFiAPEncryption EncryptionType { get; set; }

        public bool IsDhcpEnable { get; set; }
        public string DhcpRangeStartAddress { get; set; }

        public string DhcpRangeEndAddress { get; set; }

        public string IpAddress { get; set; }

        public string SubnetMask { get; set; }

        public object Clone()
        {
            // Each string is passed through string.Clone only when it is non-null, so null stays
            // null in the copy.
            return new WirelessApConfigurationModel
            {
                Password = this.Password != null ? (string) this.Password.Clone() : this.Password,
                PasswordFormat = this.PasswordFormat,
                EncryptionType = this.EncryptionType,
                IsDhcpEnable = this.IsDhcpEnable,
                DhcpRangeStartAddress = this.DhcpRangeStartAddress != null ? (string) this.DhcpRangeStartAddress.Clone() : this.DhcpRangeStartAddress,
                DhcpRangeEndAddress = this.DhcpRangeEndAddress != null ? (string) this.DhcpRangeEndAddress.Clone() : this.DhcpRangeEndAddress,
                IpAddress = this.IpAddress != null ? (string) this.IpAddress.Clone() : this.IpAddress,
                SubnetMask = this.SubnetMask != null ? (string) this.SubnetMask.Clone() : this.SubnetMask,
            };
        }
    }
}
