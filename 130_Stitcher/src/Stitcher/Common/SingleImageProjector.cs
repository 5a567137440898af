/*
 * Projects one raw image to a rectangular output for the lens chosen at construction. Project
 * calls the projector's forward or rearward method directly on the input file, with no cached
 * preprocessing. Any other lens value fails with a message.
 */
using GarviTor.ImageProcessing.Camera;
using GarviTor.ImageProcessing.Projecting;
using GarviTor.Utilities.FileHandling;

namespace Stitcher.Common
{
    public class SingleImageProjector
    {
        private readonly ImageProjector m_Projector;
        private readonly string m_InputFilePath;
        private readonly string m_OutputFilePath;
        private readonly ForwardRearCameraParameters.Lens m_Lens;

        public SingleImageProjector(ImageProjector projector, string inputFilePath, string outputFilePath, ForwardRearCameraParameters.Lens lens)
        {
            m_Projector = projector;
            m_InputFilePath = inputFilePath;
            m_OutputFilePath = outputFilePath;
            m_Lens = lens;
        }

        public bool Project(out int imageFilesThatCouldntBeDeleted, out int scriptsThatCouldntBeDeleted, out string errorMessage)
        {
            // Start at zero because the projector adds to them through ref.
            imageFilesThatCouldntBeDeleted = 0;
            scriptsThatCouldntBeDeleted = 0;

            switch (m_Lens)
            {
                case ForwardRearCameraParameters.Lens.Forward:
                    return m_Projector.ProjectForwardToRectangular(m_InputFilePath, m_OutputFilePath, ref scriptsThatCouldntBeDeleted, ref imageFilesThatCouldntBeDeleted, out errorMessage);
                case ForwardRearCameraParameters.Lens.Rearward:
                    return m_Projector.ProjectRearwardToRectangular(m_InputFilePath, m_OutputFilePath, ref scriptsThatCouldntBeDeleted, ref imageFilesThatCouldntBeDeleted, out errorMessage);
                default:
                    errorMessage = "Invalid lens specification.";
                    return false;
            }
        }
    }
}
