/*
 * Rasterises a LAZ point cloud into a GeoTIFF by writing a one-stage PDAL pipeline JSON and
 * running it through the shared PdalFunction flow. The public Process overloads build a private
 * instance and call CreateJsonAndExecute, which calls the CreateJson override here before running
 * PDAL. Only when that succeeds do they ask the base class to delete the .aux.xml side file.
 */
using System;
using System.IO;

using GarviTor.Utilities.FileHandling;

namespace GarviTor.PDAL.Functions
{
    public class LazToGtiff : PdalFunction
    {
        private readonly string m_LazFilePath;
        private readonly double m_ResolutionInMetres;
        private readonly string m_OutputFilePath;
        
        private LazToGtiff(string fileID, string lazFilePath, double resolutionInMetres, string jsonFilePath, string outputFilePath, bool removeIntemediaryFiles, Action<string> onFileDeleteFail) : base(fileID, jsonFilePath, removeIntemediaryFiles, onFileDeleteFail)
        {
            m_LazFilePath = lazFilePath;
            m_ResolutionInMetres = resolutionInMetres;
            m_OutputFilePath = outputFilePath;
        }

        protected override bool CreateJson(out string errorMessage)
        {
            // The pipeline is the input file followed by a single writers.gdal stage, so no
            // filtering happens before rasterising.
            return PdalStageObjects.WriteStageToFile(m_JsonFilePath, m_LazFilePath, PdalStageObjects.ConvertToTiff(m_ResolutionInMetres, m_OutputFilePath), out errorMessage);
        }

        public static bool Process(string fileID, string lazFilePath, double resolutionInMetres, string outputFolder, bool removeIntemediaryFiles, Action<string> onFileDeleteFail, out string outputFilePath, out string errorMessage)
        {
            // Both paths come from the input file name: "scan.laz" in folder "out" gives
            // "out/scan--raster-pipe.json" and "out/scan.tif". outputFilePath is set before
            // processing, so it holds a value even when the call returns false.
            var jsonFilePath = Path.Combine(outputFolder, Path.GetFileNameWithoutExtension(lazFilePath) + "--raster-pipe.json");
            outputFilePath = Path.Combine(outputFolder, Path.GetFileNameWithoutExtension(lazFilePath) + ".tif");
            return Process(fileID, lazFilePath, resolutionInMetres, jsonFilePath, outputFilePath, removeIntemediaryFiles, onFileDeleteFail, out errorMessage);
        }

        public static bool Process(string fileID, string lazFilePath, double resolutionInMetres, string jsonFilePath, string outputFilePath, bool removeIntermediaryFiles, Action<string> onFileDeleteFail, out string errorMessage)
        {
            var toGtiff = new LazToGtiff(fileID, lazFilePath, resolutionInMetres, jsonFilePath, outputFilePath, removeIntermediaryFiles, onFileDeleteFail);

            // On failure the .aux.xml cleanup is skipped, and the error text from JSON writing or
            // the PDAL run is passed back unchanged.
            if (!toGtiff.CreateJsonAndExecute(out errorMessage))
                return false;

            // PDAL writes an additional .aux.xml file next to the intended output .tif file. These can
            // be safely deleted from this script.
            toGtiff.RemoveAdditionalIntermediaryFiles(outputFilePath + ".aux.xml");

            return true;
        }
    }
}
