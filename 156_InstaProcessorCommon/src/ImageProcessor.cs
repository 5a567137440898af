/*
 * Stores the inputs for one camera data processing run and passes them on to
 * InstaProcessorFactory, which builds the matching InstaSystemProcessor subclass. The constructor
 * only copies its arguments into read-only fields. Nothing is read from disk or checked until
 * ProcessCameraData runs. Each call to ProcessCameraData asks the factory for a new processor
 * built from the same stored values, then lets that processor do the work.
 */
#region Using Directives

using System;
using GarviTor.ImageProcessing.ImageDistanceFilter;
using GarviTor.PoseFileProcessing;
using InstaProcessor.Common.SystemHandling;

#endregion // Using Directives

namespace InstaProcessor.Common;

public class ImageProcessor
{
    #region Private members

    private readonly string m_CameraDataFolderPathIn;
    private readonly string m_DotGarvitorFileIn;
    private readonly ImagePoseFileCreatorSettings m_ImagePoseFileCreatorSettings;
    private readonly ImageDistanceFilteringSettings m_ImageFilteringSettings;
    private readonly InstaProcessorSettings m_InstaProcessorSettings;
    private readonly double m_AdditionalTimeOffset;
    private readonly string m_ImageTimesFileOut;
    private readonly string m_ImageTimesFileIn;
    private readonly Action<string> m_ProgressUpdater;
    private readonly Action<string> m_WarningReporter;

    /// <summary>
    /// The Description attributes carry a display name for each camera model value.
    /// </summary>
    enum InstaCameraModel
    {
        [System.ComponentModel.Description("Insta X3")]
        X3,
        [System.ComponentModel.Description("Insta X4")]
        X4Tilted,
        [System.ComponentModel.Description("Insta X4 Beta")]
        X4Beta,
    }

    #endregion // Private members

    public ImageProcessor(string cameraDataFolderPathIn, string dotGarvitorFileIn, ImagePoseFileCreatorSettings imagePoseFileCreatorSettings,
        ImageDistanceFilteringSettings imageFilteringSettings, InstaProcessorSettings instaProcessorSettings, double additionalTimeOffset, 
        string imageTimesFileOut, string imageTimesFileIn, 
        Action<string> progressUpdater, Action<string> warningReporter)
    {
        m_CameraDataFolderPathIn = cameraDataFolderPathIn;
        m_DotGarvitorFileIn = dotGarvitorFileIn;
        m_ImagePoseFileCreatorSettings = imagePoseFileCreatorSettings;
        m_ImageFilteringSettings = imageFilteringSettings;
        m_InstaProcessorSettings = instaProcessorSettings;
        m_AdditionalTimeOffset = additionalTimeOffset;
        m_ImageTimesFileOut = imageTimesFileOut;
        m_ImageTimesFileIn = imageTimesFileIn;
        m_ProgressUpdater = progressUpdater;
        m_WarningReporter = warningReporter;
    }

    #region Public members

    /// <summary>
    /// Returns false with the factory's errorMessage when no processor can be built for the data.
    /// Otherwise both the result and the message come from the created processor's own
    /// ProcessCameraData.
    /// </summary>
    public bool ProcessCameraData(out string errorMessage)
    {
        InstaSystemProcessor? instaProcessor = InstaProcessorFactory.CreateInstaProcessor(m_CameraDataFolderPathIn,
            m_DotGarvitorFileIn, m_ImagePoseFileCreatorSettings, m_ImageFilteringSettings, m_InstaProcessorSettings, m_AdditionalTimeOffset, m_ImageTimesFileOut, m_ImageTimesFileIn, 
            m_ProgressUpdater, m_WarningReporter, out errorMessage);

        // A null processor means the factory has already filled errorMessage through the out
        // parameter, so that message is passed back unchanged.
        if (instaProcessor is null)
            return false;

        return instaProcessor.ProcessCameraData(out errorMessage);
    }

    #endregion // Public members
}
