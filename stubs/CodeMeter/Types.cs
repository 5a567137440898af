// Stand-in for the CodeMeter .NET API types the licensing code uses (access request, box entries,
// entry data, options), for a machine with no CodeMeter runtime.
using System;

namespace CodeMeter
{
    /// <summary>Handle of an opened licence access.</summary>
    public class HCMSysEntry
    {
    }

    public enum ErrorCodes
    {
        None = 0
    }

    public enum CmAccessOption : uint
    {
    }

    public enum CmGetBoxContentsOption : uint
    {
    }

    public enum CmGetInfoOption : uint
    {
    }

    public enum GlobalEntryOption : uint
    {
    }

    public static class CmAccess
    {
        [Flags]
        public enum Option : uint
        {
        }
    }

    public struct CmDate
    {
        public ushort Day;
        public ushort Month;
        public ushort Year;
    }

    /// <summary>An access request: which product and for which release.</summary>
    public class CmAccess2
    {
        public CmAccess.Option Ctrl;
        public uint FirmCode;
        public uint ProductCode;
        public uint ProductItemReference;
        public CmDate ReleaseDate;
    }

    /// <summary>A time in seconds since 2000-01-01 (UTC); 0 means not set.</summary>
    public struct CmTime
    {
        public uint SecondsSince01_01_2000;

        public DateTime GetDateTime()
        {
            return new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(SecondsSince01_01_2000);
        }
    }

    /// <summary>One licence entry in a box.</summary>
    public class CmBoxEntry2
    {
        public uint FirmCode;
        public uint ProductCode;
        public ushort ProductItemRef;
        public CmTime ExpirationTime;
        public CmTime MaintenancePeriodStart;
        public CmTime MaintenancePeriodEnd;
    }

    public class CmBoxInfo
    {
    }

    /// <summary>One data item of a licence entry.</summary>
    public class CmEntryData
    {
        public uint Ctrl;
        public uint DataLen;
        public byte[] Data = Array.Empty<byte>();
    }

    public static class CmConvert
    {
        /// <summary>The entry-type part (low 16 bits) of an entry's control word.</summary>
        public static GlobalEntryOption ToGlobalEntryOption(uint ctrl)
        {
            return (GlobalEntryOption)(ctrl & 0xFFFF);
        }
    }
}
