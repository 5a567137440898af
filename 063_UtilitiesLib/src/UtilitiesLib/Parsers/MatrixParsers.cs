using System;
using System.Globalization;
using UtilitiesLib.Logs;
using MathsLib;

namespace UtilitiesLib.Parsers
{
    /// <summary>
    /// A static class that can provide parsering of matricies. Not all will be provided.
    /// Just a helper class to ensure consistent parsers are used.
    /// </summary>
    public static class MatrixParsers
    {
        public static bool ParseRealMatrix(string majorRowOrderMatrixString, out RealMatrix matrix, char columnDelimiter = ',', char rowDelimiter = ';')
        {
            // Defaults to the invariant culture so '.' is always the decimal separator, whatever
            // the machine's locale.
            return ParseRealMatrix(majorRowOrderMatrixString, out matrix, CultureInfo.InvariantCulture, columnDelimiter, rowDelimiter);
        }

        /// <summary>
        /// A simple string delimiter parser for realMatricies. The numberFormat is 
        /// the culture used to parse the values into the decimals.
        /// </summary>
        /// <param name="majorRowOrderMatrixString"></param>
        /// <param name="matrix"></param>
        /// <param name="numberFormat"></param>
        /// <param name="columnDelimiter">The character that indicates the start of a new column</param>
        /// <param name="rowDelimiter">The character that indicates the start of a new row</param>
        /// <returns></returns>
        public static bool ParseRealMatrix(string majorRowOrderMatrixString, out RealMatrix matrix, 
            CultureInfo numberFormat, char columnDelimiter = ',', char rowDelimiter = ';')
        {
            try
            {
                string[] rows = majorRowOrderMatrixString.Split(rowDelimiter);
                // The first row sets the column count; later rows with extra values have them
                // ignored, and shorter rows throw and fail the parse.
                int columns = rows[0].Split(columnDelimiter).Length;
                // Identity is only a correctly sized start; every cell is overwritten below.
                matrix = RealMatrix.CreateIdentity(rows.Length, columns);
                for (int i = 0; i < rows.Length; i++)
                {
                    string[] columnValues = rows[i].Split(columnDelimiter);
                    for (int j = 0; j < columns; j++)
                    {
                        matrix[i, j] = double.Parse(columnValues[j], numberFormat);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including a bad number or a null input, is logged to the exception
                // folder and reported as false with a null matrix.
                ExceptionLogger.ReportAndLogException(ex, true);
                matrix = null;
                return false;
            }
        }
    }
}
