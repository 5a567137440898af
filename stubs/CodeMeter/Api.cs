// Stand-in for the CodeMeter .NET API (CodeMeter licence runtime and licence boxes), which is not
// served here. There is no CodeMeter runtime and no licence box on this machine: every access is
// refused with "no licence entry found", box contents are empty. No licence is ever granted.
using System;

namespace CodeMeter
{
    public class Api
    {
        /// <summary>The error CodeMeter reports when no licence entry matches the request.</summary>
        private const int s_ErrorEntryNotFound = 200;

        [ThreadStatic]
        private static int s_LastErrorCode;

        [ThreadStatic]
        private static string s_LastErrorText;

        /// <summary>
        /// Opens an access to a licence entry; null (refused) here, as no licence box is present.
        /// </summary>
        public HCMSysEntry CmAccess2(CmAccessOption option, CmAccess2 access)
        {
            s_LastErrorCode = s_ErrorEntryNotFound;
            s_LastErrorText = $"No licence entry found for firm code {access?.FirmCode}, product code {access?.ProductCode}: no CodeMeter licence box is present.";
            return null;
        }

        /// <summary>
        /// The entries of the licence boxes; none here.
        /// </summary>
        public CmBoxEntry2[] CmGetBoxContents2(HCMSysEntry session, CmGetBoxContentsOption option, uint firmCode, CmBoxInfo boxInfo)
        {
            if (session == null)
            {
                s_LastErrorCode = s_ErrorEntryNotFound;
                s_LastErrorText = "No licence box is present.";
            }
            return Array.Empty<CmBoxEntry2>();
        }

        /// <summary>
        /// The data of an opened entry; none here.
        /// </summary>
        public object CmGetInfo(HCMSysEntry session, CmGetInfoOption option)
        {
            return Array.Empty<CmEntryData>();
        }

        public ErrorCodes CmGetLastErrorCode2()
        {
            return (ErrorCodes)s_LastErrorCode;
        }

        public string CmGetLastErrorText()
        {
            return s_LastErrorText ?? string.Empty;
        }
    }
}
