/*
 * Wraps a native projection library through P/Invoke and exposes three static methods that project
 * lens images using a calibration file. Each public method creates a native instance and calls the
 * matching native projection function with it. On success it returns true with an empty message.
 * On failure it sizes a buffer from the length reported through the ref argument, reads the error
 * text from the same instance, and falls back to a fixed message if that read fails. The instance
 * is disposed on both paths before returning, so no native object is kept between calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace LanveTec.Projection.CSWrapper
{
    public static class ProjectionWrapper
    {
        /// <summary>
        /// Every DllImport below uses this path, so all entry points must come from this one native
        /// library.
        /// </summary>
        public const string DllPath = "./LanveTec.Projection.CPPWrapper.dll";

        /// <summary>
        /// Returns a handle that every other native call takes as its first argument; each handle
        /// created here is paired with one DisposeProjectionsClass call.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern IntPtr CreateProjectionsClass();

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern void DisposeProjectionsClass(IntPtr instance);

        /// <summary>
        /// The bool return is marshalled as a single byte, and the paths are passed as UTF-16 wide
        /// strings; errorMessageLength is passed by reference so the native side can report how
        /// long its error text is.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ProjectPair(IntPtr instance, [In, MarshalAs(UnmanagedType.LPWStr)] string calibrationFile, [In, MarshalAs(UnmanagedType.LPWStr)] string frontLensImageIn, [In, MarshalAs(UnmanagedType.LPWStr)] string rearLensImageIn,
            [In, MarshalAs(UnmanagedType.LPWStr)] string frontLensImageOut, [In, MarshalAs(UnmanagedType.LPWStr)] string rearLensImageOut, int stitchedImageHeight, ref int errorMessageLength);

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ProjectFrontLensImage(IntPtr instance, [In, MarshalAs(UnmanagedType.LPWStr)] string calibrationFile, [In, MarshalAs(UnmanagedType.LPWStr)] string frontLensImageIn, [In, MarshalAs(UnmanagedType.LPWStr)] string frontLensImageOut,
            ref int errorMessageLength);

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ProjectRearLensImage(IntPtr instance, [In, MarshalAs(UnmanagedType.LPWStr)] string calibrationFile, [In, MarshalAs(UnmanagedType.LPWStr)] string rearLensImageIn, [In, MarshalAs(UnmanagedType.LPWStr)] string rearLensImageOut,
            ref int errorMessageLength);

        /// <summary>
        /// Fills errorString with at most maxLength characters from the given instance; a false
        /// result makes the callers use their generic message instead.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool GetErrorMessage(IntPtr instance, StringBuilder errorString, int maxLength);

        /// <summary>
        /// Projects both lens images in one native call, with stitchedImageHeight passed through
        /// unchanged.
        /// </summary>
        public static bool ProjectPair(string calibrationFile, string frontLensImageIn, string rearLensImageIn, 
            string frontLensImageOut, string rearLensImageOut, int stitchedImageHeight, out string errorMessage)
        {
            var instance = CreateProjectionsClass();

            // Starts at zero and is handed to the native call by reference, which is where the
            // buffer size on the failure path comes from.
            var errorMessageLength = 0;
            if (ProjectPair(instance, calibrationFile, frontLensImageIn, rearLensImageIn, frontLensImageOut, rearLensImageOut, stitchedImageHeight, ref errorMessageLength))
            {
                errorMessage = "";
                DisposeProjectionsClass(instance);
                return true;
            }

            // The extra slot leaves room for a terminator: a reported length of 40 gives a
            // capacity of 41, while 40 is passed as the maximum.
            var returnedErrorMessage = new StringBuilder(errorMessageLength + 1);
            // The error is read from the instance that just failed, so disposal has to wait until
            // after this call.
            if (GetErrorMessage(instance, returnedErrorMessage, errorMessageLength))
            {
                errorMessage = returnedErrorMessage.ToString();
            }
            else
            {
                errorMessage = "Unidentified error obtained when attempting to project image.";
            }

            DisposeProjectionsClass(instance);
            return false;
        }

        /// <summary>
        /// Same create, call, read error, dispose sequence as the pair method, for the front image
        /// alone.
        /// </summary>
        public static bool ProjectFrontLensImage(string calibrationFile, string frontLensImageIn, string frontLensImageOut, out string errorMessage)
        {
            var instance = CreateProjectionsClass();

            var errorMessageLength = 0;
            if (ProjectFrontLensImage(instance, calibrationFile, frontLensImageIn, frontLensImageOut, ref errorMessageLength))
            {
                errorMessage = "";
                DisposeProjectionsClass(instance);
                return true;
            }

            var returnedErrorMessage = new StringBuilder(errorMessageLength + 1);
            if (GetErrorMessage(instance, returnedErrorMessage, errorMessageLength))
            {
                errorMessage = returnedErrorMessage.ToString();
            }
            else
            {
                errorMessage = "Unidentified error obtained when attempting to project image.";
            }

            DisposeProjectionsClass(instance);
            return false;
        }

        /// <summary>
        /// Same sequence again, for the rear image alone.
        /// </summary>
        public static bool ProjectRearLensImage(string calibrationFile, string rearLensImageIn,
            string rearLensImageOut, out string errorMessage)
        {
            var instance = CreateProjectionsClass();

            var errorMessageLength = 0;
            if (ProjectRearLensImage(instance, calibrationFile, rearLensImageIn, rearLensImageOut, ref errorMessageLength))
            {
                errorMessage = "";
                DisposeProjectionsClass(instance);
                return true;
            }

            var returnedErrorMessage = new StringBuilder(errorMessageLength + 1);
            if (GetErrorMessage(instance, returnedErrorMessage, errorMessageLength))
            {
                errorMessage = returnedErrorMessage.ToString();
            }
            else
            {
                errorMessage = "Unidentified error obtained when attempting to project image.";
            }

            // Reached on both failure branches, so the handle is released whether or not the error
            // text could be read.
            DisposeProjectionsClass(instance);
            return false;
        }
    }
}
