/*
 * Cuts a rectangular region out of a LAZ point cloud and turns it so a vertical section can be
 * viewed face-on, by writing and running a PDAL pipeline. The pipeline rotates by the orientation
 * angle about Z and crops to the X/Y bounds in that rotated frame. It then applies a final
 * rotation chosen by VerticalSliceXY and writes LAZ. Process builds a private instance and runs it
 * through PdalFunction's CreateJsonAndExecute.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Newtonsoft.Json.Linq;

namespace GarviTor.PDAL.Functions
{
    public enum VerticalSliceXY
    {
        Xslice,
        Yslice,
        OriginalOrientation
    }

    public class VerticalSliceLaz : PdalFunction
    {
        /// <summary>
        /// A quarter turn in radians. Its cosine is not exactly zero in double arithmetic, so the
        /// generated matrices carry a tiny value there rather than 0.
        /// </summary>
        private const double s_Rad90deg = Math.PI / 2.0;
        private readonly string m_LazFilePathIn;
        private readonly double m_OrientationAngle;
        private readonly VerticalSliceXY m_XOrYSlice;
        private readonly double m_MinX;
        private readonly double m_MaxX;
        private readonly double m_MinY;
        private readonly double m_MaxY;
        private readonly string m_LazFilePathOut;

        private VerticalSliceLaz(string fileID, string jsonFilePath, string lazFilePathIn,
            double orientationAngle,
            VerticalSliceXY xOrYSlice, double minX, double maxX, double minY, double maxY,
            string lazFilePathOut, bool removeIntemediaryFiles, Action<string> onFileDeleteFail) : base(fileID, jsonFilePath, removeIntemediaryFiles, onFileDeleteFail)
        {
            m_LazFilePathIn = lazFilePathIn;
            m_OrientationAngle = orientationAngle;
            m_XOrYSlice = xOrYSlice;
            m_MinX = minX;
            m_MaxX = maxX;
            m_MinY = minY;
            m_MaxY = maxY;
            m_LazFilePathOut = lazFilePathOut;
        }

        protected override bool CreateJson(out string errorMessage)
        {
            // Stage order matters: the crop bounds apply to coordinates after the first Z
            // rotation, not to the input's own axes.
            var listOfStages = new List<JObject>();
            // First rotate to original orientation
            listOfStages.Add(PdalStageObjects.RotateAroundZ(m_OrientationAngle));
            // Second crop to bounds
            listOfStages.Add(PdalStageObjects.VerticalCrop2D(m_MinX, m_MaxX, m_MinY, m_MaxY));

            switch (m_XOrYSlice)
            {
                case VerticalSliceXY.Xslice:
                    // X slice: a quarter turn about Y and then about Z maps (x, y, z) to roughly
                    // (-y, z, -x). Height becomes the new Y, and the cropped Y extent becomes the
                    // new X.
                    listOfStages.Add(PdalStageObjects.RotateAroundY(s_Rad90deg));
                    listOfStages.Add(PdalStageObjects.RotateAroundZ(s_Rad90deg));
                    break;
                case VerticalSliceXY.Yslice:
                    // Y slice: a negative quarter turn about X maps (x, y, z) to roughly (x, z,
                    // -y), putting height on the new Y axis.
                    listOfStages.Add(PdalStageObjects.RotateAroundX(-s_Rad90deg));
                    break;
                case VerticalSliceXY.OriginalOrientation:
                    // Rotating back by the same angle undoes the first stage, so the output is the
                    // cropped region in the input's coordinates.
                    listOfStages.Add(PdalStageObjects.RotateAroundZ(-m_OrientationAngle));
                    break;
                default:
                    // Reached only for values outside the three named members, such as an integer
                    // cast to the enum; no JSON file is written in that case.
                    errorMessage = "Invalid slice orientation.";
                    return false;
            }

            // Write output
            listOfStages.Add(PdalStageObjects.WriteToLaz(m_LazFilePathOut));

            return PdalStageObjects.WriteStagesToFile(m_JsonFilePath, m_LazFilePathIn, listOfStages, out errorMessage);
        }

        public static bool Process(string fileID, string lazFilePathIn, double orientationAngle, VerticalSliceXY xOrYSlice, double minX,
            double maxX, double minY, double maxY, string outputFolder, bool removeIntemediaryFiles, Action<string> onFileDeleteFail, out string outputFilePath, out string errorMessage)
        {
            // Paths come from fileID: "s1" in folder "out" gives "out/s1-pipe.json" and
            // "out/s1.laz". outputFilePath is set even if processing later fails.
            var jsonFilePath = Path.Combine(outputFolder, fileID + "-pipe.json");
            outputFilePath = Path.Combine(outputFolder, fileID + ".laz");
            return Process(fileID, jsonFilePath, lazFilePathIn, orientationAngle, xOrYSlice, minX, maxX, minY, maxY,
                outputFilePath, removeIntemediaryFiles, onFileDeleteFail, out errorMessage);
        }

        public static bool Process(string fileID, string jsonFilePath, string lazFilePathIn, double orientationAngle,
            VerticalSliceXY xOrYSlice, double minX, double maxX, double minY, double maxY,
            string lazFilePathOut, bool removeIntemediaryFiles, Action<string> onFileDeleteFail,  out string errorMessage)
        {
            var verticalSlice = new VerticalSliceLaz(fileID, jsonFilePath, lazFilePathIn, orientationAngle, xOrYSlice, minX, maxX,
                minY, maxY, lazFilePathOut, removeIntemediaryFiles, onFileDeleteFail);
            // Unlike the raster case, no extra files are removed after a successful run.
            if (!verticalSlice.CreateJsonAndExecute(out errorMessage))
                return false;

            return true;
        }
    }
}
