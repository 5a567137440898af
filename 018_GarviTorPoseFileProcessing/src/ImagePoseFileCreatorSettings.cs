/*
 * Holds the input and output paths, the scanner types and the camera mounting angles that
 * PoseFileCreator reads while building image pose files. ScannerType decides whether the gs-vision
 * file gets a robot rotation pose. ScannerTypeForMetadata is a separate value written into that
 * file's metadata, and SetMetadataScannerTypeFromMain derives it from ScannerType. Empty Orbit and
 * Terra paths mean those files are skipped.
 */
using GarviTor.Connect.Viewer;
using GarviTor.OrbitUtilities;
using GarviTor.TerraUtilities;
using GarviTor.Types;

namespace GarviTor.PoseFileProcessing
{
    public class ImagePoseFileCreatorSettings
    {
        public string TrajectoryFileIn { get; set; }
        public string CameraCalibrationFileIn { get; set; }
        public string GSVisionFileOut { get; set; }
        public string OrbitFileOut { get; set; } = "";
        public string TerraFileOut { get; set; } = "";
        public ScannerType ScannerType { get; set; } = ScannerType.InstaX3;
        public PoseFileScannerType ScannerTypeForMetadata { get; set; } = PoseFileScannerType.InstaX3;

        public string DatasetName { get; set; }
        public int TrajectoryIndexOffset { get; set; }
        
        public double PanoCentreAngleOffset { get; set; }
        public double CameraRollAngle { get; set; }

        /// <summary>
        /// Scanner types not listed in the switch leave ScannerTypeForMetadata at its current
        /// value. Pico maps to Horizon rather than to a value of its own name.
        /// </summary>
        public void SetMetadataScannerTypeFromMain()
        {
            switch (ScannerType)
            {
                case ScannerType.InstaX3:
                    ScannerTypeForMetadata = PoseFileScannerType.InstaX3;
                    break;
                case ScannerType.M1:
                    ScannerTypeForMetadata = PoseFileScannerType.M1;
                    break;
                case ScannerType.HorizonX3:
                    ScannerTypeForMetadata = PoseFileScannerType.HorizonX3;
                    break;
                case ScannerType.Pico:
                    ScannerTypeForMetadata = PoseFileScannerType.Horizon;
                    break;
            }
        }

        /// <summary>
        /// PanoCentreAngleOffset is not zero here, so the gs-vision writer adds a camera rotation
        /// pose with heading 90 and roll 0.
        /// </summary>
        public void SetForInstaX3()
        {
            CameraRollAngle = 0;
            PanoCentreAngleOffset = 90;
        }

        /// <summary>
        /// Both angles are non-zero, so they feed the design roll and heading of every computed
        /// camera pose.
        /// </summary>
        public void SetForInstaX4Tilted()
        {
            CameraRollAngle = -70;
            PanoCentreAngleOffset = -90;
        }
    }
}
