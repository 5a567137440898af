/*
 * Turns a GeoTIFF into a georeferenced PNG. It writes a two-entry colour ramp file, runs gdaldem
 * color-relief with it, then copies the TIFF's world file to a matching .pgw. The short overload
 * derives the ramp and PNG paths from the TIFF path and passes them to the full overload. The
 * result is a bool, and the PNG path, world-file path and error text come back through out
 * parameters. Intermediate and source files are removed only after both the PNG and the .pgw
 * exist.
 */
using GarviTor.General.Extensions;
using System;
using System.IO;
using GarviTor.GDAL;
using System.ComponentModel;
using GarviTor.Utilities.FileHandling;

namespace GarviTor.GDAL.Functions
{
    public class TiffToPng
    {
        /// <summary>
        /// The PNG path is the TIFF path with a .png extension, so data/dem.tif gives data/dem.png.
        /// The ramp file is a .txt built from the TIFF path via AppendToFileName.
        /// </summary>
        public static bool ConvertTiffToPng(string fileID, 
            string tiffFile, 
            PngColour pngColour, 
            bool pngOpaque, 
            bool removeIntermediaryFiles, 
            bool removeTiffFiles, 
            Action<string> onFileDeleteFail,
            out string pngFile, 
            out string pgwFile,
            out string errorMessage)
        {
            var colourScaleFile = Path.ChangeExtension(tiffFile.AppendToFileName("--colour-scale"), ".txt");
            pngFile = Path.ChangeExtension(tiffFile, ".png");
            return ConvertTiffToPng(fileID, tiffFile, pngColour, pngOpaque, colourScaleFile, pngFile, removeIntermediaryFiles, removeTiffFiles, onFileDeleteFail, out pgwFile,
                out errorMessage);
        }

        public static bool ConvertTiffToPng(string fileID, 
            string tiffFile, 
            PngColour pngColour, 
            bool pngOpaque, 
            string colourScaleFile, 
            string pngFile, 
            bool removeIntermediaryFiles,
            bool removeTiffFiles, 
            Action<string> onFileDeleteFail,
            out string pgwFile, 
            out string errorMessage)
        {
            errorMessage = "";
            pgwFile = "";

            // Black gives 0 and every other colour gives 255 for the top of the ramp. Unless the
            // PNG is opaque, the bottom entry reuses that colour with alpha 0, so zero-valued
            // cells come out transparent.
            int whiteNumber = pngColour == PngColour.Black ? 0 : 255;
            int opaqueColour = whiteNumber;
            int alpha = 0;
            if (pngOpaque)
            {
                opaqueColour = pngColour == PngColour.Black ? 255 : 0;
                alpha = 255;
            }

            try
            {
                ///Set the color-ramp as either white on black or black on white
                using (StreamWriter outfile = new StreamWriter(colourScaleFile))
                {
                    // White, not opaque, writes "0 255 255 255 0" and "50 255 255 255 255". Black,
                    // opaque, writes "0 255 255 255 255" and "50 0 0 0 255".
                    outfile.Write(string.Format("0   {0} {0} {0} {1}\n", opaqueColour, alpha));
                    outfile.Write(string.Format("50   {0} {0} {0} 255\n", whiteNumber));
                }

                //Run the command line command to convert the TIFF to PNG
                int exitCode;
                if (!GdalProcesses.RunGdalDem(GDALCommandLineArguments.TiffToPng(tiffFile, colourScaleFile, pngFile), out exitCode, out errorMessage))
                {
                    // A missing gdaldem binary already fills errorMessage and leaves the exit code
                    // at 0. So this generic message is built only when the process itself reported
                    // a nonzero code.
                    if (String.IsNullOrEmpty(errorMessage) && exitCode != 0)
                        errorMessage = String.Format("Gdal failed with code {0} attempting to convert {1} to PNG.", exitCode, fileID);
                    pngFile = "";
                    return false;
                }

                //Copy over pgw file
                var worldFile = RasterUtilities.GetWorldFilePath(tiffFile);
                pgwFile = RasterUtilities.GetWorldFilePath(pngFile);
                // This copy must happen before the deletions below, because removing TIFF files
                // also deletes this source .tfw.
                File.Copy(worldFile, pgwFile, true);


                //Delete temporary files
                if (removeIntermediaryFiles)
                {
                    FileUtilities.AttemptFileDelete(colourScaleFile, onFileDeleteFail);
                    FileUtilities.AttemptFileDelete(pngFile + ".aux.xml", onFileDeleteFail);
                }

                //Delete TIFFs
                if (removeTiffFiles)
                {
                    FileUtilities.AttemptFileDelete(tiffFile, onFileDeleteFail);
                    FileUtilities.AttemptFileDelete(worldFile, onFileDeleteFail);
                }

                return true;
            }
            catch
            {
                pngFile = "";
                pgwFile = "";
                return false;
            }
        }
    }
}

namespace GarviTor.GDAL
{
    public enum PngColour
    {
        [Description("white")] White = 0,
        [Description("black")] Black = 1,
        [Description("grayscale")] Grayscale = 2
    }
}
