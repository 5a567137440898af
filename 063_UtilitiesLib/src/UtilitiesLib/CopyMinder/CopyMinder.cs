/*
 * Declares the entry points of a native licence-protection library for platform invoke and turns
 * its numeric return codes into user-facing messages. Every call returns an int status, which
 * ProtectionCheck treats as success only when it is 0, and most calls pass their actual result
 * back through a ref int or a caller-sized StringBuilder. ErrorText is the one managed method and
 * falls back to a generic message that includes the code.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace UtilitiesLib.CopyMinder
{
    /// <summary>
    /// This class is provided as a wrapper for the
    /// CopyMinder dll to allow managed execution.
    /// </summary>
    internal sealed class CopyMinder
    {
        /// <summary>
        /// A bare file name is resolved by the standard DLL search, so the library must sit beside
        /// the executable or on the search path.
        /// </summary>
        private const string DLLName = "SMUACQUIRE2017cm.dll";

        public class CheckProtectionOptions
        {
            /// <summary>
            /// Values are powers of two, so options can be combined with |, and 0 asks for the
            /// default behaviour; each is a short and widens to the int parameter of
            /// CM_CheckProtection.
            /// </summary>
            public const short CopyMinderDefault = 0;
            public const short ForceWebAccess = 1;
            public const short NoExecCheck = 2;
            public const short NoExpiryCheck = 4;
            public const short NoNewNetUser = 8;
        }

        public class SDAReadFlags
        {
            /// <summary>
            /// Flag value for the flags argument of CM_SDA_Read.
            /// </summary>
            public const int GetSDASize = 1;
        }

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error read the native error after a call, and
        /// ExactSpelling stops the runtime from trying A or W suffixed names.
        /// </summary>
        [DllImport(DLLName, SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int CM_CheckProtection(int options);

        /// <summary>
        /// algVars is passed as an int array and algResult is written back through the reference.
        /// </summary>
        [DllImport(DLLName, SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int CM_CheckProtectionAlg1(int options, int[] algVars, ref int algResult);

        /// <summary>
        /// The StringBuilder's Capacity sets the buffer size the native side may fill with ANSI
        /// characters; ProtectionCheck sets it to 7 before calling.
        /// </summary>
        [DllImport(DLLName, SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int CM_GetDid(StringBuilder did); //The 7 character did of the developer

        [DllImport(DLLName, SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int CM_GetExpiryDate(ref int expiryDate); //The expiry date of the license (-1 if never expires)

        [DllImport(DLLName, SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int CM_GetExtendedError(StringBuilder extendedError);

        /// <summary>
        /// The feature value is written into the referenced int; ProtectionCheck masks it with
        /// 4095.
        /// </summary>
        [DllImport(DLLName, SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int CM_GetFeatures(ref int features);
        [DllImport(DLLName, SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int CM_GetLastSuccess(ref int lastSuccess); //The last time CopyMinder was able to access a web server

        [DllImport(DLLName, SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int CM_GetLocalExecsLeft(ref int localExecsLeft); //The number of localExecs left for the unique id

        [DllImport(DLLName, SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int CM_GetMaxNetUsers(ref int maxNetUsers); //The max number of network users permitted

        [DllImport(DLLName, SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int CM_GetNextWebAccess(ref int nextWebAccess); //The last time CopyMinder expects to be able to access a web server

        [DllImport(DLLName, SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int CM_GetProductCode(StringBuilder prodcode); //The product code for this program from the CopyMinder license file

        /// <summary>
        /// The A suffix is part of the exported name, which ExactSpelling requires to match
        /// exactly.
        /// </summary>
        [DllImport(DLLName, SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int CM_GetProductKeyA(StringBuilder prodkey);

        [DllImport(DLLName, SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int CM_GetWebExecsLeft(ref int webExecsLeft); //The number of webExecs left for the unique id

        [DllImport(DLLName, SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int CM_IsItTrial(ref int isTrial); //boolean value as to whether a trial copy is being used.

        /// <summary>
        /// The ID returned by CM_GetNetworkUserID is the value CM_EndNetworkUserID takes, while
        /// CM_EndNetworkUser takes no ID.
        /// </summary>
        [DllImport(DLLName, SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int CM_EndNetworkUser();
        [DllImport(DLLName, SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int CM_GetNetworkUserID(ref int netUserID);
        [DllImport(DLLName, SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int CM_EndNetworkUserID(int netUserID);

        /// <summary>
        /// buffer is marshalled as a native array; offset and numBytesToRead select the range, and
        /// the count actually read comes back through numBytesRead, with SDAReadFlags values passed
        /// in flags.
        /// </summary>
        [DllImport(DLLName, SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int CM_SDA_Read([MarshalAs(UnmanagedType.LPArray)]
                byte[] buffer, int offset, int numBytesToRead, ref int numBytesRead, int flags);

        /// <summary>
        /// Mirrors CM_SDA_Read, with the count written back through numBytesWritten.
        /// </summary>
        [DllImport(DLLName, SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern int
            CM_SDA_Write([MarshalAs(UnmanagedType.LPArray)]
                byte[] buffer, int offset, int numBytesToWrite, ref int numBytesWritten, int flags);


        /// <summary>
        /// Several codes share one message: 25, 775 and 796 all give the invalid-key text, and an
        /// unlisted code such as 123 gives the generic message with "(123)" in it.
        /// </summary>
        public static String ErrorText(int ret_code)
        {
            switch (ret_code)
            {
                case 81:
                    return "The file SMUACQUIRE2017cm.dll.cm is not present";
                case 88:
                    return "This program has not been protected by CopyMinder.";
                case 546:
                    return "You pressed \"Cancel\" when asked for Product Key, you must enter a Product Key.";
                case 758:
                    return "Your license has expired. Please contact support";
                case 25:
                case 775:
                case 796:
                    return
                        "An invalid license key has been entered\n\rPlease ensure you have not mis-typed your product key as the one you specified does not exist.";
                case 580:
                    return
                        "The clock on your machine has gone backwards.\n\rYou should do one of the following:\n\r\n\r1. If you have put your clock backwards, you should put it forward to the correct time.\n\r2. If you have put it forwards just a bit and then back to the correct time, you should wait until time catches up.\n\r3. You should re-install your application or replace the .cm file with the original copy.";
                case 623:
                    return
                        "An error occurred writing to the .cm.ini file. Please make sure you have write access to the folder containing the .cm and .cm.ini file.";
                case 737:
                    return "Your license has been disabled. Please contact support for further assistance";
                case 739:
                    return "The license key has been used too many times, please contact support for further assistance";
                case 741:
                    return
                        "Your computer system clock is incorrectly set. \n\r\n\rCopyMinder requires that your clock is correctly set up and is within 1 hour of the correct time. The time on your computer is not within this range.\n\r\n\rIf your computer is displaying the correct time then the problem is that you have the time zone incorrectly set.\n\r\n\rWindows includes a time zone setting which is the amount of time that your local time differs from Greenwich Mean Time (GMT) in the winter. GMT is also referred to as coordinated universal time (UTC). You should make sure that this is set correctly on your machine by going to Windows Start|'Control Panel'|'Date and Time'|'Time Zone'.";
                case 768:
                    return "Trial licenses of MMProcess are not allowed. Please contact support for further assistance";
                case 668:
                    return "You aborted a manual activation of this program.\n\rPlease contact your support if you are unsure what to do.";
                case 666:
                    return "The manual Activation Code you have entered is invalid.";
                default:
                    return "CopyMinder Protection Error (" + ret_code + ")\n\rPlease contact support for further assistance";
            }
        }

    }
}
