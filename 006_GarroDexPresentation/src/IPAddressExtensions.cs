/*
 * Masks IP addresses with a subnet mask to get network addresses, and compares two addresses by
 * their masked values.
 */
using System;
using System.Net;

namespace GarroDex.Presentation
{
    public static class IPAddressExtensions
    {
        public static IPAddress GetNetworkAddress(this IPAddress address, IPAddress subnetMask)
        {
            var addressBytes = address.GetAddressBytes();
            var subnetBytes = subnetMask.GetAddressBytes();

            // An IPv4 address has 4 bytes and an IPv6 address 16, so mixing families between
            // address and mask throws.
            if (addressBytes.Length != subnetBytes.Length)
            {
                throw new ArgumentException("Lengths of IP address and subnet mask do not match.");
            }

            var networkAddress = new byte[addressBytes.Length];

            for (var i = 0; i < networkAddress.Length; i++)
            {
                // Bitwise AND byte by byte: a byte of 20 under a mask byte of 255 stays 20, and
                // under 0 it becomes 0.
                networkAddress[i] = (byte)(addressBytes[i] & subnetBytes[i]);
            }

            return new IPAddress(networkAddress);
        }

        public static bool IsInSameSubnet(this IPAddress address2, IPAddress address, IPAddress subnetMask)
        {
            var network1 = address.GetNetworkAddress(subnetMask);
            var network2 = address2.GetNetworkAddress(subnetMask);
            return network1.Equals(network2);
        }
    }
}
