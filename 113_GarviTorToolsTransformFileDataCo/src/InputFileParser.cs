/*
 * Loads a transformation matrix from a transform file through TransformFile, reporting failure by
 * the returned flag and an error message rather than by exceptions.
 */
using GarviTor.DataFiles.Files;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Tools.TransformFileData.Common
{
    public class InputFileParser
    {
        public static bool Read(string transformFilePath, out Matrix<double>? transformationMatrix, out string errorMessage)
        {
            transformationMatrix = null;

            TransformFile transformFile = new TransformFile(transformFilePath);
            if (!transformFile.Read(out errorMessage))
                return false;

            transformationMatrix = transformFile.FileContents.TransformationMatrix;

            // The matrix is already set here, yet a non-empty message still makes the result
            // false.
            return string.IsNullOrEmpty(errorMessage);
        }
    }
}
