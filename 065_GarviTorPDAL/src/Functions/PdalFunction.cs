/*
 * Base for PDAL operations that follow a fixed order: a subclass writes a pipeline JSON in
 * CreateJson, CreateJsonAndExecute then runs PDAL on that file, and the JSON is deleted afterwards
 * when intermediary removal is enabled. Subclasses can ask for extra output files to be deleted
 * under the same flag, and delete failures are handed to the supplied callback.
 */
using System;
using System.Collections.Generic;
using GarviTor.Utilities.FileHandling;

namespace GarviTor.PDAL.Functions
{
    public abstract class PdalFunction
    {
        protected string m_FileID;
        protected string m_JsonFilePath;
        private bool m_RemoveIntemediaryFiles;
        private Action<string> m_OnFileDeleteFail;

        protected PdalFunction(string fileID, string jsonFilePath, bool removeIntemediaryFiles, Action<string> onFileDeleteFail)
        {
            m_FileID = fileID;
            m_JsonFilePath = jsonFilePath;
            m_RemoveIntemediaryFiles = removeIntemediaryFiles;
            m_OnFileDeleteFail = onFileDeleteFail;
        }

        protected abstract bool CreateJson(out string errorMessage);

        protected bool CreateJsonAndExecute(out string errorMessage)
        {
            // The JSON must be written first because the run reads it from m_JsonFilePath; a
            // failed write returns here without calling PDAL.
            if (!CreateJson(out errorMessage))
                return false;

            if (!RunPipeline(out errorMessage))
                return false;

            return true;
        }

        private bool RunPipeline(out string errorMessage)
        {
            var exitCode = 0;
            var success = PdalPipeline.RunPipeline(m_JsonFilePath, out exitCode, out errorMessage);

            // The fallback message applies only when PDAL ran and returned a non-zero code with no
            // message. A missing executable leaves the exit code at 0 and keeps its own message.
            if (!success && string.IsNullOrEmpty(errorMessage) && exitCode != 0)
                if (string.IsNullOrEmpty(errorMessage) && exitCode != 0)
                    errorMessage = $"Pdal failed with code {exitCode} attempting to rasterise {m_FileID}.";

            // The JSON is deleted whether or not the run succeeded.
            if (m_RemoveIntemediaryFiles)
            {
                FileUtilities.AttemptFileDelete(m_JsonFilePath, m_OnFileDeleteFail);
            }

            return success;
        }

        protected void RemoveAdditionalIntermediaryFiles(string fileToRemove)
        {
            RemoveAdditionalIntermediaryFiles(new List<string>() { fileToRemove });
        }

        protected void RemoveAdditionalIntermediaryFiles(List<string> filesToRemove)
        {
            // When removal is disabled, the listed files are left in place.
            if (m_RemoveIntemediaryFiles)
            {
                foreach (var file in filesToRemove)
                {
                    FileUtilities.AttemptFileDelete(file, m_OnFileDeleteFail);
                }
            }
        }
    }
}
