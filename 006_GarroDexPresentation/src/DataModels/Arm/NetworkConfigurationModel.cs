/*
 * Holds an arm's IP settings; Clone gives a shallow copy and Equals compares all four values, so a
 * copy and its source stay equal until one of them is changed.
 */
using System;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.DataModels.Arm
{
    /// <summary>
    /// IP settings of an arm's network link, edited as a copy.
    /// </summary>
    public class NetworkConfigurationModel : ICloneable
    {
        public IpConfigType IpConfig { get; set; }

        public string Ip { get; set; }

        public string SubnetMask { get; set; }

        public string Gateway { get; set; }

        public object Clone()
        {
            // Shallow copy: the copy shares the same string instances, which cannot be changed in
            // place.
            return MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            return obj is NetworkConfigurationModel other &&
                   IpConfig == other.IpConfig &&
                   Ip == other.Ip &&
                   SubnetMask == other.SubnetMask &&
                   Gateway == other.Gateway;
        }

        public override int GetHashCode()
        {
            // Uses the same four members as Equals, so objects that are equal hash alike.
            return HashCode.Combine(IpConfig, Ip, SubnetMask, Gateway);
        }
    }
}
