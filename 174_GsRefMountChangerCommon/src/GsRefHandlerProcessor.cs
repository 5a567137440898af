/*
 * Replaces the mount details in a GS-Ref JSON file. Process reads the input file, applies the
 * mount details given to the constructor, and writes the changed contents to the output path. It
 * stops at the first step that fails and returns false with that step's error message.
 */
using GarviTor.DataFiles.DataFileUtilities;
using GarviTor.DataFiles.Files;
using GarviTor.Hardware.Mounts;

namespace GsRefMountChanger.Common
{
    public class GsRefHandlerProcessor
    {
        public GsRefHandlerProcessor(string gsRefFileInPath, MountDetails mountDetails, string gsRefFileOutPath)
        {
            m_GsRefFileInPath = gsRefFileInPath;
            m_MountDetails = mountDetails;
            m_GsRefFileOutPath = gsRefFileOutPath;
        }

        public bool Process(out string errorMessage)
        {
            var gsRefJsonFile = new GsRefJsonFile(m_GsRefFileInPath);

            if (!gsRefJsonFile.Read(out errorMessage))
            {
                return false;
            }

            if (!GsRefFileUtilities.ApplyNewMountDetails(gsRefJsonFile.FileContents, m_MountDetails, out var modifiedGsRefFileContent, out errorMessage))
            {
                return false;
            }

            // A null or empty output path means the input file is overwritten in place, and the
            // field keeps that choice.
            if (string.IsNullOrEmpty(m_GsRefFileOutPath))
            {
                m_GsRefFileOutPath = m_GsRefFileInPath;
            }

            var outputGsRefJsonFile = new GsRefJsonFile(m_GsRefFileOutPath) { FileContents = modifiedGsRefFileContent };

            if (!outputGsRefJsonFile.Write(out errorMessage))
            {
                return false;
            }

            // On success the message is reset, whatever the last Write call put in it.
            errorMessage = "";
            return true;
        }

        private readonly string m_GsRefFileInPath;
        private readonly MountDetails m_MountDetails;
        private string m_GsRefFileOutPath;
    }
}
