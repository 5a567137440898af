/*
 * Reads and writes matrices as comma-separated text, as raw binary doubles, and as Euler transform
 * CSV files. Text reads go through TryReadMatrix, which parses rows with the invariant culture.
 * Text writes go through TryWriteMatrix, which first resolves the target name with
 * Files.TryBuildFileName for the chosen extension and clash action. TryGenericRead tries a .csv
 * file as an Euler transform first and reads it as a 4x4 matrix only when the Euler reader reports
 * the wrong number of lines. Failures return false with an ErrorStrings message and a null matrix.
 */
using MathsLib;
using System;
using System.Globalization;
using System.IO;
using System.Numerics;
using UtilitiesLib.Extensions;
using UtilitiesLib.Localisation;
using UtilitiesLib.Logs;
using UtilitiesLib.Maths;

namespace UtilitiesLib.Files
{
    public static class MatrixIOUtils
    {
        private const string m_ColumnDelimiter = ",";
        /// <summary>
        /// Rows are written with the platform newline. ReadLine on the reading side accepts both
        /// "\n" and "\r\n".
        /// </summary>
        private static string m_RowDelimiter = Environment.NewLine;
        private const string s_LogSource = nameof(MatrixIOUtils);

        /// <summary>
        /// The extension test ignores case, so ".CSV" takes the Euler path too. Passing allowEuler
        /// false, or using any other extension, reads a plain 4x4 matrix.
        /// </summary>
        public static bool TryGenericRead(string filePath, out RealMatrix matrix, out string error, bool allowEuler = true)
        {
            if (allowEuler && Path.GetExtension(filePath).ToLower() == ".csv")
            {
                if (TryReadEulerCSV(filePath, out EulerTransform eulerTransform, out error, out EulerErrorCode errorCode))
                {
                    matrix = eulerTransform.ToTansformationMatrix();
                }
                else
                {
                    // Only a line-count mismatch suggests a plain matrix file. Any other Euler
                    // error, including a missing file, ends here with that error and a null
                    // matrix.
                    if (errorCode == EulerErrorCode.IncorrectNumberOfLines)
                    {
                        if (!TryRead4x4(filePath, out matrix, out error))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        matrix = null;
                        return false;
                    }
                }
            }
            else if (!TryRead4x4(filePath, out matrix, out error))
            {
                return false;
            }
            return true;
        }

        public static bool TryRead4x4(string filePath, out RealMatrix matrix, out string error)
        {
            return TryReadMatrix(4, 4, filePath, out matrix, out error);
        }

        /// <summary>
        /// Any extension on filename is replaced by .cal before joining, so "pose.txt" reads
        /// path/pose.cal.
        /// </summary>
        public static bool TryReadCal(string path, string filename, out RealMatrix matrix, out string error)
        {
            string filePath = Path.Combine(path, Path.ChangeExtension(filename, $".cal"));
            return TryReadMatrix(4, 4, filePath, out matrix, out error);
        }

        public static bool TryRead4x4CSV(string path, string filename, out RealMatrix matrix, out string error)
        {
            string filePath = Path.Combine(path, Path.ChangeExtension(filename, $".csv"));
            return TryReadMatrix(4, 4, filePath, out matrix, out error);
        }

        public static bool TryReadEulerCSV(string path, string filename, out EulerTransform eulerTransform, out string error)
        {
            return TryReadEulerCSV(Path.Combine(path, Path.ChangeExtension(filename, "csv")), out eulerTransform, out error, out _);
        }
        public static bool TryReadEulerCSV(string filePath, out EulerTransform eulerTransform, out string error)
        {
            return TryReadEulerCSV(filePath, out eulerTransform, out error, out _);
        }

        /// <summary>
        /// Reads rows * cols doubles in row-major order with no header, the layout WriteMatrix
        /// produces, so the caller must know the size. A short stream makes ReadDouble throw
        /// EndOfStreamException.
        /// </summary>
        public static RealMatrix ReadMatrix(int rows, int cols, BinaryReader reader)
        {
            RealMatrix matrix = RealMatrix.CreateZeros(rows, cols);
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    matrix[i, j] = reader.ReadDouble();
                }
            }
            return matrix;
        }

        public static void WriteMatrix(RealMatrix matrix, BinaryWriter writer)
        {
            for (int i = 0; i < matrix.Rows; i++)
            {
                for (int j = 0; j < matrix.Columns; j++)
                {
                    writer.Write(matrix[i, j]);
                }
            }
        }

        /// <summary>
        /// Writes four lines of four values with nine decimals each. StreamWriter replaces any
        /// existing file, and no clash check is made.
        /// </summary>
        public static void WriteMatrix4x4(Matrix4x4 matrix, string filePath)
        {
            using (StreamWriter writer = new StreamWriter(filePath))
            {
                // Placeholders 0–3, 5–8, 10–13 and 15–18 hold the four rows, 4, 9 and 14 the line
                // breaks, and 19 the column delimiter.
                writer.Write(string.Format("{0:0.000000000}{19}{1:0.000000000}{19}{2:0.000000000}{19}{3:0.000000000}{4}{5:0.000000000}{19}{6:0.000000000}{19}{7:0.000000000}{19}{8:0.000000000}{9}{10:0.000000000}{19}{11:0.000000000}{19}{12:0.000000000}{19}{13:0.000000000}{14}{15:0.000000000}{19}{16:0.000000000}{19}{17:0.000000000}{19}{18:0.000000000}", matrix.M11, matrix.M12, matrix.M13, matrix.M14
                    , Environment.NewLine
                    , matrix.M21, matrix.M22, matrix.M23, matrix.M24
                    , Environment.NewLine
                    , matrix.M31, matrix.M32, matrix.M33, matrix.M34
                    , Environment.NewLine
                    , matrix.M41, matrix.M42, matrix.M43, matrix.M44
                    , m_ColumnDelimiter
                    ));
                writer.WriteLine();
            }
        }

        /// <summary>
        /// A wrong size throws rather than returning false. The name gets a .csv extension and
        /// clash handling before anything is computed. An ArithmeticException while building or
        /// writing the Euler transform is logged and returned as UNABLE_TO_WRITE_FILE.
        /// </summary>
        public static bool Try4x4ToEuler(RealMatrix transformationMatrix, string fullFilePath, FileAlreadyExistsWriteAction fileAlreadyExistsAction, out string error)
        {
            if (transformationMatrix.Columns != 4 || transformationMatrix.Rows != 4)
            {
                throw new InvalidOperationException("matrix must be 4x4");
            }

            if (!Files.TryBuildFileName(fullFilePath, "csv", fileAlreadyExistsAction, out string filename, out error))
            {
                return false;
            }

            try
            {
                EulerTransform eulerTransform = new EulerTransform(transformationMatrix);
                EulerTransformCSVFile file = new EulerTransformCSVFile(filename, eulerTransform);
                if (!file.WriteFile(out error))
                {
                    return false;
                }
            }
            catch (ArithmeticException ex)
            {
                ExceptionLogger.ReportAndLogException(ex);
                error = ErrorStrings.UNABLE_TO_WRITE_FILE;
                return false;
            }
            error = string.Empty;
            return true;
        }

        public static bool TryToCSV(RealMatrix matrix, string fullFilePath, FileAlreadyExistsWriteAction fileAlreadyExistsAction, out string error)
        {
            return TryWriteMatrix(matrix, fullFilePath, "csv", fileAlreadyExistsAction, out error);
        }

        public static bool TryToTXT(RealMatrix matrix, string fullFilePath, FileAlreadyExistsWriteAction fileAlreadyExistsAction, out string error)
        {
            return TryWriteMatrix(matrix, fullFilePath, "txt", fileAlreadyExistsAction, out error);
        }

        /// <summary>
        /// Null or non-4x4 input throws; the write uses the shared text layout with a .cal
        /// extension.
        /// </summary>
        public static bool Try4x4ToCAL(RealMatrix transformationMatrix, string fullFilePath, FileAlreadyExistsWriteAction fileAlreadyExistsAction, out string error)
        {
            if (transformationMatrix is null)
            {
                throw new ArgumentNullException(nameof(transformationMatrix));
            }

            if (transformationMatrix.Columns != 4 || transformationMatrix.Rows != 4)
            {
                throw new InvalidOperationException("matrix must be 4x4");
            }

            return TryWriteMatrix(transformationMatrix, fullFilePath, "cal", fileAlreadyExistsAction, out error);
        }

        /// <summary>
        /// Logs the attempt and the outcome around the reader overload. A missing file returns
        /// FILE_DOES_NOT_EXIST without opening anything, and the using block closes the file before
        /// the result is logged.
        /// </summary>
        public static bool TryReadMatrix(int rows, int cols, string filePath, out RealMatrix matrix, out string error)
        {
            Logger.Log($"Attempting to read Matrix filepath: {filePath}", s_LogSource, ApplicationLogType.Information);

            if (!File.Exists(filePath))
            {
                error = ErrorStrings.FILE_DOES_NOT_EXIST;
                matrix = null;
                return false;
            }

            bool isValid = false;
            using (StreamReader reader = new StreamReader(filePath))
            {
                isValid = TryReadMatrix(reader, rows, cols, out matrix, out error);
            }

            if (isValid)
            {
                Logger.Log("Matrix file read successfully", s_LogSource, ApplicationLogType.Information);
            }
            else
            {
                Logger.Log(error, s_LogSource, ApplicationLogType.Error);
            }

            return isValid;
        }

        /// <summary>
        /// Reads exactly rows lines from the reader's current position, ignoring extra lines and
        /// extra values. Example: with cols 4, the line "1,2,3,4,5" fills the row with 1 to 4.
        /// </summary>
        public static bool TryReadMatrix(StreamReader reader, int rows, int cols, out RealMatrix matrix, out string error)
        {
            RealMatrix m = RealMatrix.CreateZeros(rows, cols);
            try
            {
                for (int i = 0; i < rows; i++)
                {
                    string line = reader.ReadLine();
                    // ReadLine returns null at end of stream, so a short file and a blank line
                    // both count as too few rows.
                    if (string.IsNullOrWhiteSpace(line))
                    {
                        matrix = null;
                        error = string.Format(ErrorStrings.FILE_FORMAT_IS_INCORRECT_REASON, ErrorStrings.MATRIX_FILE_HAS_TOO_FEW_ROWS);
                        return false;
                    }
                    // Only the first character of the delimiter is used for splitting.
                    string[] lineValues = line.Split(m_ColumnDelimiter[0]);
                    if (lineValues.Length < cols)
                    {
                        matrix = null;
                        error = string.Format(ErrorStrings.FILE_FORMAT_IS_INCORRECT_REASON, ErrorStrings.MATRIX_FILE_HAS_TOO_FEW_COLUMNS);
                        return false;
                    }
                    for (int j = 0; j < cols; j++)
                    {
                        // With the invariant culture, "." is the decimal mark whatever the machine
                        // locale. A value written as "1,5" would split into two columns instead.
                        m[i, j] = double.Parse(lineValues[j], CultureInfo.InvariantCulture);
                    }
                }
            }
            catch (IOException)
            {
                error = ErrorStrings.UNABLE_TO_READ_FILE;
                matrix = null;
                return false;
            }
            catch (FormatException)
            {
                error = string.Format(ErrorStrings.FILE_FORMAT_IS_INCORRECT_REASON, ErrorStrings.MATRIX_FILE_HAS_A_NON_NUMERIC_VALUE);
                matrix = null;
                return false;
            }

            matrix = m;
            error = string.Empty;
            return true;
        }

        /// <summary>
        /// Besides the message, passes out the file's ErrorCode, which TryGenericRead uses to
        /// decide whether to fall back to a matrix read.
        /// </summary>
        private static bool TryReadEulerCSV(string filePath, out EulerTransform eulerTransform, out string error, out EulerErrorCode errorCode)
        {
            if (!File.Exists(filePath))
            {
                error = ErrorStrings.FILE_DOES_NOT_EXIST;
                eulerTransform = null;
                errorCode = EulerErrorCode.FileDoesNotExist;
                return false;
            }

            EulerTransformCSVFile file = new EulerTransformCSVFile(filePath);
            if (!file.ReadFile(out error))
            {
                errorCode = file.ErrorCode;
                eulerTransform = null;
                return false;
            }

            error = string.Empty;
            errorCode = file.ErrorCode;
            eulerTransform = file.Transform;
            return true;
        }

        private static bool TryWriteMatrix(RealMatrix transformationMatrix, string fullFilePath, string extension, FileAlreadyExistsWriteAction fileAlreadyExistsAction, out string error)
        {
            if (!Files.TryBuildFileName(fullFilePath, extension, fileAlreadyExistsAction, out string filename, out error))
            {
                return false;
            }

            // Columns are joined with a comma and rows with the platform newline, the layout
            // TryReadMatrix parses.
            string content = transformationMatrix.ToStringRowMajorOrder(m_ColumnDelimiter, m_RowDelimiter);

            try
            {
                // WriteAllText replaces an existing file, which is how the Overwrite action takes
                // effect; only IOException is caught.
                File.WriteAllText(filename, content);
                error = string.Empty;
                return true;
            }
            catch (IOException ex)
            {
                error = ErrorStrings.UNABLE_TO_WRITE_FILE;
                ExceptionLogger.ReportAndLogException(ex);
                return false;
            }
        }

        private static void DebugAndLogException(string message, ApplicationLogType type, Exception ex)
        {
            Logger.Log(message, s_LogSource, type, ex);
        }
    }
}
