using GarviTor.Tools.VoxelChangeMap.Common;

namespace GarviTor.Tools.CAD2ScanVoxelChangeMap.Tool
{
    /// <summary>
    /// The four processing modes, chosen by which inputs and outputs are given. Each DoIf method
    /// returns true when its argument pattern matches; the result of the processing itself is
    /// returned through processingSuccess.
    /// </summary>
    public partial class CAD2ScanVoxelChangeMapTool
    {
        /// <summary>
        /// Model cloud only: builds and writes the model voxel maps, nothing is compared.
        /// </summary>
        private bool DoIfModelCloudOnlyProcessing(out bool processingSuccess, out string errorMessage)
        {
            processingSuccess = false;
            errorMessage = "";
            if (!string.IsNullOrEmpty(ModelPointCloudFile) && !string.IsNullOrEmpty(ModelVoxelBinaryMapFileOut) &&
                !string.IsNullOrEmpty(ModelVoxelIndexMapFileOut) &&
                string.IsNullOrEmpty(ScanPointCloudFile) && string.IsNullOrEmpty(ModelVoxelIndexMapFileIn) &&
                string.IsNullOrEmpty(ScanVoxelIndexMapFileIn) && string.IsNullOrEmpty(ClassifiedPointCloudFile) &&
                string.IsNullOrEmpty(ScanVoxelBinaryMapFileOut) && string.IsNullOrEmpty(ScanVoxelIndexMapFileOut))
            {
                if (AnyBuildCompleteFileDefined())
                {
                    // No scan is compared in this mode, so there is no build progress to write.
                    errorMessage = "Build complete data needs a scan to compare the model with.";
                    return true;
                }

                m_ChangeMapCalculator = new VoxelCad2ScanChangeMapCalcs(ProgressUpdater);
                processingSuccess = m_ChangeMapCalculator.ProcessSingleCloud(ModelPointCloudFile,
                    ModelVoxelBinaryMapFileOut, ModelVoxelIndexMapFileOut,
                        Extents, CubeSize, PopulatedThreshold, out errorMessage);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Model map plus scan cloud: the saved model map sets the grid the scan is binned into,
        /// and the model points are classified.
        /// </summary>
        private bool DoIfModelMapScanCloudProcessing(out bool processingSuccess, out string errorMessage)
        {
            processingSuccess = false;
            errorMessage = "";
            if (!string.IsNullOrEmpty(ModelPointCloudFile) && !string.IsNullOrEmpty(ScanPointCloudFile) &&
                !string.IsNullOrEmpty(ModelVoxelIndexMapFileIn) && !string.IsNullOrEmpty(ClassifiedPointCloudFile) &&
                string.IsNullOrEmpty(ScanVoxelIndexMapFileIn) && string.IsNullOrEmpty(ModelVoxelBinaryMapFileOut) &&
                string.IsNullOrEmpty(ModelVoxelIndexMapFileOut))
            {
                m_ChangeMapCalculator = new VoxelCad2ScanChangeMapCalcs(ProgressUpdater, BuildCompleteDataJsonFileOut, BuildCompleteDataTextFileOut);
                processingSuccess = m_ChangeMapCalculator.ProcessModelMapScanCloud(ModelPointCloudFile, ModelVoxelIndexMapFileIn,
                    ScanPointCloudFile, ZebTrajectoryFile, ClassifiedPointCloudFile,
                        ScanVoxelBinaryMapFileOut, ScanVoxelIndexMapFileOut, out errorMessage);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Both saved maps: the model is classified against the scan map; the scan cloud is optional.
        /// </summary>
        private bool DoIfBothMapsProcessing(out bool processingSuccess, out string errorMessage)
        {
            processingSuccess = false;
            errorMessage = "";
            if (!string.IsNullOrEmpty(ModelPointCloudFile) && !string.IsNullOrEmpty(ModelVoxelIndexMapFileIn) &&
                !string.IsNullOrEmpty(ScanVoxelIndexMapFileIn) && !string.IsNullOrEmpty(ClassifiedPointCloudFile) &&
                string.IsNullOrEmpty(ModelVoxelBinaryMapFileOut) && string.IsNullOrEmpty(ModelVoxelIndexMapFileOut))
            {
                m_ChangeMapCalculator = new VoxelCad2ScanChangeMapCalcs(ProgressUpdater, BuildCompleteDataJsonFileOut, BuildCompleteDataTextFileOut);
                processingSuccess = m_ChangeMapCalculator.ProcessBothMaps("model", "scan",
                    ModelPointCloudFile, ScanPointCloudFile,
                        ModelVoxelIndexMapFileIn, ScanVoxelIndexMapFileIn, ClassifiedPointCloudFile,
                            ScanVoxelBinaryMapFileOut, ScanVoxelIndexMapFileOut, out errorMessage);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Both clouds: both are voxelised on the model's grid and the model is classified; the
        /// trajectory gives the scan time.
        /// </summary>
        private bool DoIfBothCloudsProcessing(out bool processingSuccess, out string errorMessage)
        {
            processingSuccess = false;
            errorMessage = "";
            if (!string.IsNullOrEmpty(ModelPointCloudFile) && !string.IsNullOrEmpty(ScanPointCloudFile) &&
                !string.IsNullOrEmpty(ClassifiedPointCloudFile) && string.IsNullOrEmpty(ModelVoxelIndexMapFileIn) &&
                string.IsNullOrEmpty(ScanVoxelIndexMapFileIn))
            {
                m_ChangeMapCalculator = new VoxelCad2ScanChangeMapCalcs(ProgressUpdater, BuildCompleteDataJsonFileOut, BuildCompleteDataTextFileOut);
                processingSuccess = m_ChangeMapCalculator.ProcessBothClouds("model", "scan",
                    ModelPointCloudFile, ScanPointCloudFile, ZebTrajectoryFile, ClassifiedPointCloudFile,
                        ModelVoxelBinaryMapFileOut, ModelVoxelIndexMapFileOut, ScanVoxelBinaryMapFileOut, ScanVoxelIndexMapFileOut,
                            Extents, CubeSize, PopulatedThreshold, out errorMessage);
                return true;
            }

            return false;
        }
    }
}
