/*
 * Loads and saves one position-and-orientation record as a single comma-separated line of six
 * numbers, in the order X, Y, Z, Roll, Pitch, Heading. Both constructors reject a path unless its
 * extension is exactly ".csv". The second constructor also seeds Transform, so WriteFile can run
 * without a prior read. ReadFile reports failure through its bool result, an error message and the
 * ErrorCode property, and it replaces Transform only when every check passes.
 */
using System;
using System.Globalization;
using System.IO;
using UtilitiesLib.Localisation;
using UtilitiesLib.Maths;

namespace UtilitiesLib.Files
{
    public class EulerTransformCSVFile
    {
        const string s_FileExtension = ".csv";
        const char s_ValueDelimiter = ',';
        const int s_NumberOfLines = 1;
        const int s_NumberOfValues = 6;
        private string m_Path;
        public EulerTransform Transform { get; private set; }
        public EulerErrorCode ErrorCode { get; private set; }

        public EulerTransformCSVFile(string path)
        {
            // The comparison is case-sensitive, so "data.CSV" throws. A null path also throws,
            // because Path.GetExtension returns null for it.
            if (Path.GetExtension(path) != s_FileExtension) throw new ArgumentException("path");
            m_Path = path;

        }

        public EulerTransformCSVFile(string path, EulerTransform offset)
        {
            if (Path.GetExtension(path) != s_FileExtension) throw new ArgumentException("path");
            Transform = offset;
            m_Path = path;
        }

        public bool ReadFile(out string error)
        {
            // Each call starts from UnknownError, so ErrorCode never keeps the result of an
            // earlier call once this one begins.
            ErrorCode = EulerErrorCode.UnknownError;
            error = string.Empty;

            if (!File.Exists(m_Path))
            {
                ErrorCode = EulerErrorCode.FileDoesNotExist;
                error = ErrorStrings.FILE_DOES_NOT_EXIST;
                return false;
            }

            string[] file;

            try
            {
                file = File.ReadAllLines(m_Path);
            }
            catch (IOException)
            {
                ErrorCode = EulerErrorCode.UnableToReadFile;
                error = ErrorStrings.UNABLE_TO_READ_FILE;
                return false;
            }

            // Exactly one line is accepted. An empty file gives zero lines and a blank second line
            // gives two, and both fail here.
            if (file.Length != 1)
            {
                ErrorCode = EulerErrorCode.IncorrectNumberOfLines;
                error = string.Format(ErrorStrings.FILE_FORMAT_IS_INCORRECT_REASON, ErrorStrings.EULER_FILE_MUST_ONLY_HAVE_ONE_LINE);
                return false;
            }

            // Splitting "1.5,2,3,0,0,90" yields six fields. A trailing comma would give seven and
            // fail the count check below.
            string[] values = file[0].Split(s_ValueDelimiter);
            if (values.Length != s_NumberOfValues)
            {
                ErrorCode = EulerErrorCode.IncorrectNumberOfValues;
                error = string.Format(ErrorStrings.FILE_FORMAT_IS_INCORRECT_REASON, ErrorStrings.EULER_FILE_HAS_INCORRECT_NUMBER_OF_VALUES);
                return false;
            }

            EulerTransform offset;
            try
            {
                // Fields are passed in file order by position. The invariant culture makes "." the
                // decimal separator on any machine. double.Parse accepts surrounding spaces, but
                // any non-numeric field lands in the catch.
                offset = new EulerTransform(double.Parse(values[0], CultureInfo.InvariantCulture),
                                            double.Parse(values[1], CultureInfo.InvariantCulture),
                                            double.Parse(values[2], CultureInfo.InvariantCulture),
                                            double.Parse(values[3], CultureInfo.InvariantCulture),
                                            double.Parse(values[4], CultureInfo.InvariantCulture),
                                            double.Parse(values[5], CultureInfo.InvariantCulture));
            }
            catch (FormatException)
            {
                ErrorCode = EulerErrorCode.NonNumericValues;
                error = string.Format(ErrorStrings.FILE_FORMAT_IS_INCORRECT_REASON, ErrorStrings.AT_LEAST_ONE_VALUE_WAS_NOT_IN_THE_CORRECT_FORMAT);
                return false;
            }

            ErrorCode = EulerErrorCode.Valid;
            // Transform is replaced only here, so a failed read leaves the value held before the
            // call in place.
            Transform = offset;
            return true;
        }

        public bool WriteFile(out string error)
        {
            error = string.Empty;

            // An instance made with the path-only constructor has no Transform until a read
            // succeeds, so writing fails here.
            if (Transform == null)
            {
                error = ErrorStrings.UNABLE_TO_WRITE_FILE;
                return false;
            }

            string directory = Path.GetDirectoryName(m_Path);
            // Missing parent folders are created first. The empty check skips a bare file name,
            // for which Directory.CreateDirectory would throw.
            if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);

            try
            {
                // Values are written in the order ReadFile expects and with the invariant culture,
                // so the file reads back the same on any locale.
                File.WriteAllText(m_Path, string.Join(s_ValueDelimiter.ToString(),
                    Transform.X.ToString(CultureInfo.InvariantCulture),
                    Transform.Y.ToString(CultureInfo.InvariantCulture),
                    Transform.Z.ToString(CultureInfo.InvariantCulture),
                    Transform.Roll.ToString(CultureInfo.InvariantCulture),
                    Transform.Pitch.ToString(CultureInfo.InvariantCulture),
                    Transform.Heading.ToString(CultureInfo.InvariantCulture)));
            }
            catch (IOException)
            {
                error = ErrorStrings.UNABLE_TO_WRITE_FILE;
                return false;
            }

            return true;
        }
    }
}
