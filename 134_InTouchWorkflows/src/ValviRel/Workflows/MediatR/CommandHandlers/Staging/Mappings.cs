/*
 * Converts firewall rule fields from the manifest DTOs into WindowsFirewallHelper types.
 * Directions and protocols go through lookup dictionaries, and profiles go through a direct
 * numeric cast.
 */
using System;
using System.Collections.Generic;
using InTouch.DataServicesClient.DTOs.Manifests;

using FirewallProfiles = WindowsFirewallHelper.FirewallProfiles;
using FirewallProtocol = WindowsFirewallHelper.FirewallProtocol;
using FirewallDirection = WindowsFirewallHelper.FirewallDirection;

namespace InTouch.Workflows.MediatR.CommandHandlers.Staging
{
    internal class Mappings
    {
        /// <summary>
        /// The getter builds a new dictionary on every read, so each caller gets its own copy. Read
        /// it once before looking up values in a loop. A Direction with no entry makes the indexer
        /// throw KeyNotFoundException.
        /// </summary>
        public static IDictionary<Direction, FirewallDirection> Directions => new Dictionary<Direction, FirewallDirection>
        {
            {Direction.InBound , FirewallDirection.Inbound},
            {Direction.OutBound , FirewallDirection.Outbound},
        };

        /// <summary>
        /// Casts by the underlying numeric value with no lookup. A Profile value becomes the
        /// FirewallProfiles value with the same number, and no value is rejected.
        /// </summary>
        public static Func<Profile, FirewallProfiles> Profiles => profile => (FirewallProfiles) profile;
        
        /// <summary>
        /// This dictionary is also rebuilt on every read and holds sixteen protocols. Looking up a
        /// Protocol value that has no entry throws KeyNotFoundException.
        /// </summary>
        public static IDictionary<Protocol, FirewallProtocol> Protocols => new Dictionary<Protocol, FirewallProtocol>
        {
            {Protocol.Any , FirewallProtocol.Any},
            {Protocol.VRRP , FirewallProtocol.VRRP},
            {Protocol.TCP , FirewallProtocol.TCP},
            {Protocol.PGM , FirewallProtocol.PGM},
            {Protocol.L2TP , FirewallProtocol.L2TP},
            {Protocol.IPv6Route , FirewallProtocol.IPv6Route},
            {Protocol.IPv6Opts , FirewallProtocol.IPv6Opts},
            {Protocol.IPv6NoNxt , FirewallProtocol.IPv6NoNxt},
            {Protocol.IPv6Frag , FirewallProtocol.IPv6Frag},
            {Protocol.IPv6 , FirewallProtocol.IPv6},
            {Protocol.IGMP , FirewallProtocol.IGMP},
            {Protocol.ICMPv6 , FirewallProtocol.ICMPv6},
            {Protocol.ICMPv4 , FirewallProtocol.ICMPv4},
            {Protocol.HOPOPT , FirewallProtocol.HOPOPT},
            {Protocol.GRE , FirewallProtocol.GRE},
            {Protocol.UDP , FirewallProtocol.UDP}
        };    
    }
}
