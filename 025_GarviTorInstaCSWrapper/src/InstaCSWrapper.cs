using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;

namespace GarviTor.Insta.CSWrapper
{
    public static class InstaCSWrapper
    {
        #region Delegates


        // Delegate to report progress messages
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void MessageReporter([MarshalAs(UnmanagedType.LPStr)] string message);


		#endregion


		#region Fields


		// Path to the C++ wrapper dll
		public const string DllPath = "./InstaSDKWrapper/GarviTor.Insta.CPPWrapper.dll";


        #endregion


        #region Interface functions


        // Retrieves the message for the most recent error encountered in a previous call to the below API stitching C++ interface functions.
        // The caller is responsible for ensuring that the errorString buffer size is at least maxLength + 1 bytes.
        // Returns false if there was no error on the previous call, true otherwise.
        [DllImport("./InstaSDKWrapper/GarviTor.Insta.CPPWrapper.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool GetStitcherErrorMessage(IntPtr instance, StringBuilder errorString, int maxLength);


        // Calls the Insta SDK API to create the video stitching class.
        // Returns a pointer to the stitcher class instance.
        [DllImport("./InstaSDKWrapper/GarviTor.Insta.CPPWrapper.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr CreateStitcherClass();


        // Calls the Insta SDK API to dispose the video stitching class.
        [DllImport("./InstaSDKWrapper/GarviTor.Insta.CPPWrapper.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern void DisposeStitcherClass(IntPtr instance);


        // Calls the Insta SDK API to stitch the dual fisheye Insta camera videos to a panoramic video.
        // 1. stitchedVideoPath should have an "mp4" extension.
        // Returns true if the stitch succeeded, false otherwise.
        [DllImport("./InstaSDKWrapper/GarviTor.Insta.CPPWrapper.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool StitchVideos(IntPtr instance,
                                        [MarshalAs(UnmanagedType.LPStr)] string frontOrLeftLensVideoPath,
                                        [MarshalAs(UnmanagedType.LPStr)] string rearOrRightLensVideoPath,
                                        [MarshalAs(UnmanagedType.LPStr)] string stitchedVideoPath,
                                        int stitchedWidth,
                                        int stitchedHeight,
                                        [MarshalAs(UnmanagedType.FunctionPtr)] MessageReporter progressReporter,
                                        ref int errorMessageLength);


        // Calls the Insta SDK API to stitch the dual lens multi-channel Insta camera video to a panoramic video.
        // 1. stitchedVideoPath should have an "mp4" extension.
        // Returns true if the stitch succeeded, false otherwise.
        [DllImport("./InstaSDKWrapper/GarviTor.Insta.CPPWrapper.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool StitchVideo(IntPtr instance,
                                       [MarshalAs(UnmanagedType.LPStr)] string multiChannelVideoPath,
                                       [MarshalAs(UnmanagedType.LPStr)] string stitchedVideoPath,
                                       int stitchedWidth,
                                       int stitchedHeight,
                                       bool h265Output,
                                       [MarshalAs(UnmanagedType.FunctionPtr)] MessageReporter progressReporter,
                                       ref int errorMessageLength);


        // Calls the Insta SDK API to stitch the dual fisheye Insta camera image to a panoramic image.
        [DllImport("./InstaSDKWrapper/GarviTor.Insta.CPPWrapper.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool StitchImages(IntPtr instance,
                                        [MarshalAs(UnmanagedType.LPStr)] string dualLensImagePath,
                                        [MarshalAs(UnmanagedType.LPStr)] string stitchedImagePath,
                                        int stitchedWidth,
                                        int stitchedHeight);


        // Retrieves the message for the most recent error encountered in a previous call to the below API metaata C++ interface functions.
        // The caller is responsible for ensuring that the errorString buffer size is at least maxLength + 1 bytes.
        // Returns false if there was no error on the previous call, true otherwise.
        [DllImport("./InstaSDKWrapper/GarviTor.Insta.CPPWrapper.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool GetMetaDataErrorMessage(IntPtr instance, StringBuilder errorString, int maxLength);


        // Calls the Insta SDK API to create the metadata class.
        // Returns a pointer to the metadata class instance.
        [DllImport("./InstaSDKWrapper/GarviTor.Insta.CPPWrapper.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr CreateMetaDataClass();


        // Calls the Insta SDK API to dispose the metadata class.
        [DllImport("./InstaSDKWrapper/GarviTor.Insta.CPPWrapper.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern void DisposeMetaDataClass(IntPtr instance);


        // Retrieves the camera gyro data and video frame timestamp counts.
        // Returns true if the gyro data and frame timestamps extraction process succeeds, false otherwise.
        [DllImport("./InstaSDKWrapper/GarviTor.Insta.CPPWrapper.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool GetGyroDataAndFrameTimestampSizes(IntPtr instance,
                                                             [MarshalAs(UnmanagedType.LPStr)] string videoFilePath,
                                                             out uint numberOfGyroDataPoints,
                                                             out uint numberOfFrameTimestamps,
                                                             out int errorMessageLength);


        // Retrieves the camera gyro data and video frame timestamps.
        // Returns true if the gyro data and frame timestamps extraction process succeeds, false otherwise.
        [DllImport("./InstaSDKWrapper/GarviTor.Insta.CPPWrapper.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool RetrieveGyroDataAndFrameTimestamp(IntPtr instance,
                                                             double[] headingVelocitytimestamps,
                                                             double[] headingVelocites,
                                                             double[] frameTimestamps,
                                                             ref uint numberOfGyroDataPoints,
                                                             ref uint numberOfFrameTimestamps,
                                                             out int errorMessageLength);


        // Retrieves the camera gyro data size.
        // Returns true if the gyro data extraction process succeeds, false otherwise.
        [DllImport("./InstaSDKWrapper/GarviTor.Insta.CPPWrapper.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool GetGyroDataSize(IntPtr instance,
                                           [MarshalAs(UnmanagedType.LPStr)] string videoFilePath,
                                           out uint numberOfGyroDataPoints,
                                           out int errorMessageLength);


        // Retrieves the camera gyro data.
        // Returns true if the gyro data extraction process succeeds, false otherwise.
        [DllImport("./InstaSDKWrapper/GarviTor.Insta.CPPWrapper.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool RetrieveGyroData(IntPtr instance,
                                            double[] headingVelocitytimestamps,
                                            double[] headingVelocites,
                                            ref uint numberOfGyroDataPoints,
                                            out int errorMessageLength);


        // Retrieves the frame timestamp from the image file metadata.
        // Returns true if the frame timestamp extraction process succeeds, false otherwise.
        [DllImport("./InstaSDKWrapper/GarviTor.Insta.CPPWrapper.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool GetImageFrameTimeFromMetadata(IntPtr instance,
                                                         [MarshalAs(UnmanagedType.LPStr)] string imageFilePath,
                                                         out double frameTimestamp,
                                                         out int errorMessageLength);


        // Initiates the stitch of the two fisheye videos to a panoramic format.
        // The stitchedVideoPath parameter must have the  ".mp4" extension.
        // Returns true if the stitch succeeds, false otherwise.
        public static bool StitchVideos(string frontOrLeftLensVideoPath,
                                        string rearOrRightLensVideoPath,
                                        string stitchedVideoPath,
                                        int stitchedWidth,
                                        int stitchedHeight,
                                        Action<string> progressUpdater,
                                        out string errorMessage)
        {
            // Check that both input video files exist
            if (!File.Exists(frontOrLeftLensVideoPath))
            {
                // Existence is checked before the native stitcher is created, so no native
                // instance exists yet on this path and none needs disposing.
                errorMessage = "Front/Left lens video path is invalid.";
                return false;
            }

            if (!File.Exists(rearOrRightLensVideoPath))
            {
                errorMessage = "Rear/Right lens video path is invalid.";
                return false;
            }

            // Exceptions from creating the directory or from the native calls end up here, but the
            // instance is not disposed on that path.
            try
            {
                // Create output directory if required
                string outputDirectory = Path.GetDirectoryName(stitchedVideoPath);
                // Does nothing if the directory already exists. It throws if stitchedVideoPath has
                // no directory part, because GetDirectoryName then returns null or empty; the
                // catch turns that into a false return.
                Directory.CreateDirectory(outputDirectory);

                // Create the stitcher class instance
                IntPtr instance = CreateStitcherClass();

                // Send command to start output stitching
                int errorLength = 0;

                // The MessageReporter delegate is held only for the length of this call. The
                // native side must not keep the pointer after returning, or it would call into a
                // collected delegate. A null progressUpdater makes progressUpdater.Invoke throw
                // here, before the native call.
                if (StitchVideos(instance,
                                 frontOrLeftLensVideoPath,
                                 rearOrRightLensVideoPath,
                                 stitchedVideoPath,
                                 stitchedWidth,
                                 stitchedHeight,
                                 new MessageReporter(progressUpdater.Invoke),
                                 ref errorLength))
                {
                    // Standard error is rebuilt after every native stitch, on success and on
                    // failure, so that later Console.Error writes are picked up again.
                    ResetStdErr();
                    errorMessage = "";
                    DisposeStitcherClass(instance);
                    return true;
                }

                // Runs before the error message is read, so the order is the same as on the
                // success path.
                ResetStdErr();

                // Stitching failed, extract error message
                StringBuilder stitcherError = new StringBuilder(errorLength + 1);

                // The native side fills errorLength with the message length. The buffer gets one
                // extra character of capacity for the terminator, which meets the maxLength + 1
                // rule of the native call.
                if (GetStitcherErrorMessage(instance, stitcherError, errorLength))
                {
                    errorMessage = $"Stitching error: {stitcherError}";
                }
                else
                {
                    errorMessage = "Unidentified error obtained when attempting to stitch videos.";
                }

                // Runs on both the success and failure paths; each return path has its own dispose
                // call.
                DisposeStitcherClass(instance);
                return false;
            }
            catch (Exception ex)
            {
                errorMessage = "Exception when attempting to stitch videos: " + ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Replaces Console.Error with a new auto-flushing writer on the process standard error
        /// stream. Each call makes a new writer and never closes the previous one.
        /// </summary>
        private static void ResetStdErr()
		{
			// Resetting StandardError so C# catches error entries from the C++ dll
			StreamWriter standardError = new StreamWriter(Console.OpenStandardError());
			standardError.AutoFlush = true;
			Console.SetError(standardError);
		}


		// Initiates the stitch of the dual lens multi-channel fisheye video to a panoramic format.
		// The stitchedVideoPath parameter must have the  ".mp4" extension.
		// Returns true if the stitch succeeds, false otherwise.
		public static bool StitchVideo(string multiChannelVideoPath,
										string stitchedVideoPath,
										int stitchedWidth,
										int stitchedHeight,
										bool h265Output,
										Action<string> progressUpdater,
										out string errorMessage)
		{
			// Check that the input video file exists
			if (!File.Exists(multiChannelVideoPath))
			{
				errorMessage = "Multi-channel video path is invalid.";
				return false;
			}

			try
			{
				// Create output directory if required
				string outputDirectory = Path.GetDirectoryName(stitchedVideoPath);
				Directory.CreateDirectory(outputDirectory);

				// Create the stitcher class instance
				IntPtr instance = CreateStitcherClass();

				// Send command to start output stitching
				int errorLength = 0;

				// Same sequence as StitchVideos. h265Output is passed through to the native side
				// unchanged.
				if (StitchVideo(instance, multiChannelVideoPath, stitchedVideoPath, stitchedWidth, stitchedHeight, h265Output, new MessageReporter(progressUpdater.Invoke), ref errorLength))
				{
					ResetStdErr();
                    errorMessage = "";
					DisposeStitcherClass(instance);
					return true;
				}

				// Rebuilds standard error on failure too, before the error text is read.
				ResetStdErr();

				// Stitching failed, extract error message
				StringBuilder stitcherError = new StringBuilder(errorLength + 1);

				// Buffer capacity is errorLength + 1, which leaves room for the terminator that
				// the native rule requires.
				if (GetStitcherErrorMessage(instance, stitcherError, errorLength))
				{
					errorMessage = $"Stitching error: {stitcherError}";
				}
				else
				{
					errorMessage = "Unidentified error obtained when attempting to stitch videos.";
				}

				DisposeStitcherClass(instance);
				return false;
			}
			catch (Exception ex)
			{
				errorMessage = "Exception when attempting to stitch videos: " + ex.Message;
				return false;
			}
		}


		// Initiates the stitch of the dual lens fisheye image to a panoramic format.
		// Returns true if the stitch succeeds, false otherwise.
		public static bool StitchImages(string dualLensImagePath,
										string stitchedVideoPath,
										int stitchedWidth,
										int stitchedHeight,
										out string errorMessage)
        {
            // Check that the input image file exists
            if (!File.Exists(dualLensImagePath))
            {
                errorMessage = "Unstitched image path is invalid.";
                return false;
            }

            try
            {
                // Create output directory if required
                string outputDirectory = Path.GetDirectoryName(stitchedVideoPath);
                Directory.CreateDirectory(outputDirectory);

                // Create the stitcher class instance
                IntPtr instance = CreateStitcherClass();

                // Send command to start output stitching
                if (StitchImages(instance, dualLensImagePath, stitchedVideoPath, stitchedWidth, stitchedHeight))
                {
                    errorMessage = "";
                    DisposeStitcherClass(instance);
                    return true;
                }

                // Stitching failed
                errorMessage = "Error attempting to stitch images.";

                DisposeStitcherClass(instance);
                return false;
            }
            catch (Exception ex)
            {
                // This text says "videos" even though the method stitches images.
                errorMessage = "Exception when attempting to stitch videos: " + ex.Message;
                return false;
            }
        }


        // Retrieves camera metadata, focusing on camera gyro heading velocities and video frame timestamps.
        // Returns true if success, false otherwise.
        public static bool GetCameraMetadata(string videoFilePath,
                                             out double[] headingVelocityTimestamps,
                                             out double[] headingVelocites,
                                             out double[] frameTimestamps,
                                             out string errorMessage)
        {
            // The out values are set first so that every early return leaves the arrays null and
            // the message empty.
            headingVelocityTimestamps = null; headingVelocites = null; frameTimestamps = null;
            errorMessage = string.Empty;

            bool errorOccurred = false;
            bool errorMessageAvailable = false;
            IntPtr instance = IntPtr.Zero;

            // Check that the video file exists
            if (!File.Exists(videoFilePath))
            {
                errorMessage = "Camera lens video path is invalid.";
                return false;
            }

            // The instance is kept outside the try so the single dispose after the catch runs on
            // every path once creation has succeeded.
            try
            {
                // Create the metadata class instance
                instance = CreateMetaDataClass();

                // Retrieve gyro data and frame timestamp counts
                if (!GetGyroDataAndFrameTimestampSizes(instance, videoFilePath, out uint numberOfHeadingVelocityDataPoints, out uint numberOfFrameTimestamps, out int errorLength))
                {
                    // Only native failures set errorMessageAvailable. The zero-count checks below
                    // write their own message and do not ask the native side for one.
                    errorOccurred = true;
                    errorMessageAvailable = true;
                }

                // Check for success on initial call to extract gyro data and frame timestamp sizes
                if (!errorOccurred)
                {
                    // A successful call that finds no gyro points or no frame timestamps is still
                    // treated as failure, so callers never get empty arrays back.
                    if (numberOfHeadingVelocityDataPoints == 0 || numberOfFrameTimestamps == 0)
                    {
                        errorMessage = "Could not find all required camera metadata in the video file.";
                        errorOccurred = true;
                    }
                }

                // Retrieve gyro data and frame timestamp
                if (!errorOccurred)
                {
                    // The arrays are sized from the counts of the first call. The native fill may
                    // lower the counts through the ref values, and the arrays are then trimmed
                    // below.
                    headingVelocityTimestamps = new double[numberOfHeadingVelocityDataPoints];
                    headingVelocites = new double[numberOfHeadingVelocityDataPoints];
                    frameTimestamps = new double[numberOfFrameTimestamps];

                    if (!RetrieveGyroDataAndFrameTimestamp(instance, headingVelocityTimestamps, headingVelocites, frameTimestamps, ref numberOfHeadingVelocityDataPoints, ref numberOfFrameTimestamps, out errorLength))
                    {
                        errorOccurred = true;
                        errorMessageAvailable = true;
                    }
                    else
                    {
                        // Check we extracted some data
                        if (numberOfHeadingVelocityDataPoints == 0)
                        {
                            errorMessage = "Zero camera gyro data points extracted.";
                            errorOccurred = true;
                        }

                        // When both counts are zero, this message overwrites the gyro one, so only
                        // the frame-timestamp message is reported.
                        if (numberOfFrameTimestamps == 0)
                        {
                            errorMessage = "Zero frame timestamps extracted.";
                            errorOccurred = true;
                        }
                    }
                }

                // Resize data arrays if required
                if (!errorOccurred)
                {
                    // Trims to the count the native side actually filled. For example, 1000
                    // allocated and 998 written gives arrays of length 998. Array.Resize copies
                    // into a new array. The cast to int assumes the count fits in an int.
                    if (numberOfHeadingVelocityDataPoints != headingVelocityTimestamps.Length)
                    {
                        Array.Resize(ref headingVelocityTimestamps, (int)numberOfHeadingVelocityDataPoints);
                        Array.Resize(ref headingVelocites, (int)numberOfHeadingVelocityDataPoints);
                    }

                    if (numberOfFrameTimestamps != frameTimestamps.Length)
                    {
                        Array.Resize(ref frameTimestamps, (int)numberOfFrameTimestamps);
                    }
                }

                // Check if error message should be requested
                if (errorMessageAvailable)
                {
                    // errorLength comes from whichever native call failed last, because the
                    // retrieve call overwrites the value from the size call.
                    StringBuilder metaDataError = new StringBuilder(errorLength + 1);

                    if (GetMetaDataErrorMessage(instance, metaDataError, errorLength))
                    {
                        errorMessage = $"Camera metadata extraction error: {metaDataError}";
                    }
                    else
                    {
                        errorMessage = "Unidentified error obtained when attempting to extract camera metadata from the video file.";
                    }
                }
            }
            catch (Exception ex)
            {
                errorMessage = "Exception when attempting to extract camera metadata from video file: " + ex.Message;
                errorOccurred = true;
            }

            // Clean up the metadata class instance
            if (instance != IntPtr.Zero)
            {
                // Disposes through the DisposeMetaDataClass entry point, as the DllImport on
                // DisposeMetaDataClass declares.
                DisposeMetaDataClass(instance);
            }

            // Success only if no step set errorOccurred. The arrays may still have been allocated
            // on some failure paths.
            return !errorOccurred;
        }


        // Retrieves camera metadata, focusing on camera gyro heading velocities.
        // Returns true if success, false otherwise.
        public static bool GetCameraHeadingVelocities(string videoFilePath,
                                                      out double[] headingVelocityTimestamps,
                                                      out double[] headingVelocites,
                                                      out string errorMessage)
        {
            headingVelocityTimestamps = null; headingVelocites = null;
            errorMessage = string.Empty;

            bool errorOccurred = false;
            bool errorMessageAvailable = false;
            IntPtr instance = IntPtr.Zero;

            // Check that the video file exists
            if (!File.Exists(videoFilePath))
            {
                errorMessage = "Camera lens video path is invalid.";
                return false;
            }

            try
            {
                // Create the metadata class instance
                instance = CreateMetaDataClass();

                // Retrieve gyro data count
                if (!GetGyroDataSize(instance, videoFilePath, out uint numberOfHeadingVelocityDataPoints, out int errorLength))
                {
                    errorOccurred = true;
                    errorMessageAvailable = true;
                }

                // Check for success on initial call to extract gyro data size
                if (!errorOccurred)
                {
                    // Zero points from a successful size call count as failure, so an empty result
                    // is never returned as success.
                    if (numberOfHeadingVelocityDataPoints == 0)
                    {
                        errorMessage = "Could not find required camera metadata in the video file.";
                        errorOccurred = true;
                    }
                }

                // Retrieve gyro data
                if (!errorOccurred)
                {
                    headingVelocityTimestamps = new double[numberOfHeadingVelocityDataPoints];
                    headingVelocites = new double[numberOfHeadingVelocityDataPoints];

                    // The ref count may come back lower than the allocation; the arrays are
                    // trimmed to it below.
                    if (!RetrieveGyroData(instance, headingVelocityTimestamps, headingVelocites, ref numberOfHeadingVelocityDataPoints, out errorLength))
                    {
                        errorOccurred = true;
                        errorMessageAvailable = true;
                    }
                    else
                    {
                        // Check any data was extracted
                        if (numberOfHeadingVelocityDataPoints == 0)
                        {
                            errorMessage = "Zero camera gyro data points extracted.";
                            errorOccurred = true;
                        }
                    }
                }

                // Resize data arrays if required
                if (!errorOccurred)
                {
                    // Trims both arrays together so they always have the same length.
                    if (numberOfHeadingVelocityDataPoints != headingVelocityTimestamps.Length)
                    {
                        Array.Resize(ref headingVelocityTimestamps, (int)numberOfHeadingVelocityDataPoints);
                        Array.Resize(ref headingVelocites, (int)numberOfHeadingVelocityDataPoints);
                    }
                }

                // Check if error message should be requested
                if (errorMessageAvailable)
                {
                    // Capacity is errorLength + 1 for the terminator, as the native error call
                    // requires.
                    StringBuilder metaDataError = new StringBuilder(errorLength + 1);

                    if (GetMetaDataErrorMessage(instance, metaDataError, errorLength))
                    {
                        errorMessage = $"Camera metadata extraction error: {metaDataError}";
                    }
                    else
                    {
                        errorMessage = "Unidentified error obtained when attempting to extract camera metadata from the video file.";
                    }
                }
            }
            catch (Exception ex)
            {
                errorMessage = "Exception when attempting to extract camera metadata from video file: " + ex.Message;
                errorOccurred = true;
            }

            // Clean up the metadata class instance
            if (instance != IntPtr.Zero)
            {
                DisposeMetaDataClass(instance);
            }

            return !errorOccurred;
        }


        // Retrieves camera metadata, focusing on a camera image frame timestamp.
        // Only to be called after obtaining an image file.
        // Returns true if success, false otherwise.
        public static bool GetImageFrameTimeFromMetadata(string imageFilePath,
                                                         out double frameTimestamp,
                                                         out string errorMessage)
        {
            // frameTimestamp is 0 on every failure path, including a missing file.
            frameTimestamp = 0;
            errorMessage = string.Empty;

            bool errorOccurred = false;
            IntPtr instance = IntPtr.Zero;

            // Check that the image file exists
            if (!File.Exists(imageFilePath))
            {
                errorMessage = "Camera image file path is invalid.";
                return false;
            }

            try
            {
                // Create the metadata class instance
                instance = CreateMetaDataClass();

                // Retrieve the frame timestamp
                if (GetImageFrameTimeFromMetadata(instance, imageFilePath, out frameTimestamp, out int errorLength))
                {
                    // Returns directly after its own dispose. The shared cleanup pattern of the
                    // other metadata methods is not used here.
                    errorMessage = "";
                    DisposeMetaDataClass(instance);
                    return true;
                }

                // Extraction failed, extract error message
                StringBuilder metaDataError = new StringBuilder(errorLength + 1);

                if (GetMetaDataErrorMessage(instance, metaDataError, errorLength))
                {
                    errorMessage = $"Camera metadata extraction error: {metaDataError}";
                }
                else
                {
                    errorMessage = "Unidentified error obtained when attempting to extract camera metadata from image file.";
                }

                // On an exception after the instance is created, this dispose is skipped and the
                // catch returns false.
                DisposeMetaDataClass(instance);
                return false;
            }
            catch (Exception ex)
            {
                errorMessage = "Exception when attempting to extract camera metadata from image file: " + ex.Message;
                errorOccurred = true;
            }

            return !errorOccurred;
        }


        #endregion
    }
}
