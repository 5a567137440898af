/*
 * Applies one transformation matrix, read from a transform file, to a list of data files. Process
 * checks that files were given and reads the matrix via InputFileParser. The list overload then
 * walks the files in order, calling the per-file overload, which opens each file through
 * TransformableFileFactory and reads, transforms and writes it. The first failing file stops the
 * run and its error message is returned, and progress text goes to an optional callback.
 */
using GarviTor.DataFiles.Files;
using GarviTor.DataFiles.Files.Abstracts;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Tools.TransformFileData.Common
{
    public class TransformFileDataProcessor
    {
        private readonly string m_TransformFilePath;
        private readonly List<string> m_DataFiles;
        private readonly string m_OutputDirectory;
        private readonly Action<string>? m_ProgressUpdate;

        public TransformFileDataProcessor(string transformFilePath, List<string> dataFiles, string outputDirectory, Action<string>? onProgressUpdate)
        {
            m_TransformFilePath = transformFilePath;
            m_DataFiles = dataFiles;
            m_OutputDirectory = outputDirectory;
            m_ProgressUpdate = onProgressUpdate;
        }

        private bool ApplyTransformToDataFile(Matrix<double> transformationMatrix, out string errorMessage)
        {
            errorMessage = "";
            // A null or empty output directory means each file is written back over its own input
            // path.
            bool consumeInputFiles = string.IsNullOrEmpty(m_OutputDirectory);

            for (var index = 0; index < m_DataFiles.Count; index++)
            {
                string inputFilePath = m_DataFiles[index];
                // Writes to "<dir>/<name>_registered<ext>", so "scan.fls" becomes
                // "scan_registered.fls".
                string outputFilePath = consumeInputFiles ? inputFilePath : Path.Combine(m_OutputDirectory, $"{Path.GetFileNameWithoutExtension(inputFilePath)}_registered{Path.GetExtension(inputFilePath)}");
                // Indices passed are 1-based for the progress text, so the second of three files
                // reports "2 of 3".
                if(!ApplyTransformToDataFile(inputFilePath, outputFilePath,transformationMatrix, index +1, m_DataFiles.Count, out errorMessage))
                    return false;
            }

            // Every file returned true here, yet a non-empty message left by the last file still
            // turns the result false.
            return string.IsNullOrEmpty(errorMessage);
        }

        private bool ApplyTransformToDataFile(string inputFilePath, string outputFilePath, Matrix<double> transformationMatrix, int fileIndex, int fileCount, out string errorMessage)
        { 
            m_ProgressUpdate?.Invoke($"Processing file {fileIndex} of {fileCount} ({inputFilePath})");

            TransformableDataFile? dataFile = TransformableFileFactory.CreateTransformableDataFile(inputFilePath, out errorMessage);
            if (dataFile == null)
                return false;

            bool success = dataFile.ReadTransformWrite(outputFilePath, transformationMatrix, out errorMessage);

            //cleanup 
            dataFile = null;
            // Forces a full collection and runs pending finalizers after each file, once the local
            // reference has been dropped.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            return success;
        }


        public bool Process(out string errorMessage)
        {
            // validate our processor
            if (m_DataFiles == null || m_DataFiles.Count == 0)
            {
                errorMessage = "No data files have been supplied for processing.";
                return false;
            }

            // Read in the transform file
            if (!InputFileParser.Read(m_TransformFilePath, out Matrix<double>? transformationMatrix, out errorMessage))
                return false;

            // The null-forgiving operator rests on Read having returned true.
            if (!ApplyTransformToDataFile(transformationMatrix!, out errorMessage))
                return false;
            
            return true;
        }

       
    }
}
