using System.Globalization;
using System.Resources;

namespace LocalisationLib
{
    /// <summary>
    ///   Messages of the mathematics library. Reads the strings of Mathematics.resx.
    /// </summary>
    public class Mathematics
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager =>
            resourceManager ??= new ResourceManager("LocalisationLib.Mathematics", typeof(Mathematics).Assembly);

        public static CultureInfo Culture { get; set; }

        /// <summary>
        ///   Looks up a localized string similar to The magnitude is very close to zero..
        /// </summary>
        public static string MAGNITUDE_VERY_CLOSE_TO_ZERO => ResourceManager.GetString("MAGNITUDE_VERY_CLOSE_TO_ZERO", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The number of matrix columns must equal the vector length..
        /// </summary>
        public static string MATRIX_COLUMNS_MUST_EQUAL_VECTOR_LENGTH => ResourceManager.GetString("MATRIX_COLUMNS_MUST_EQUAL_VECTOR_LENGTH", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The matrix does not have 3 columns..
        /// </summary>
        public static string MATRIX_NOT_3COLS => ResourceManager.GetString("MATRIX_NOT_3COLS", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The matrix is not square..
        /// </summary>
        public static string MATRIX_NOT_SQUARE => ResourceManager.GetString("MATRIX_NOT_SQUARE", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The number of matrix rows must equal the vector length..
        /// </summary>
        public static string MATRIX_ROWS_MUST_EQUAL_VECTOR_LENGTH => ResourceManager.GetString("MATRIX_ROWS_MUST_EQUAL_VECTOR_LENGTH", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The matrix sizes must match..
        /// </summary>
        public static string MATRIX_SIZE_MUST_MATCH => ResourceManager.GetString("MATRIX_SIZE_MUST_MATCH", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The median of an empty sequence is undefined..
        /// </summary>
        public static string MEDIAN_OF_EMPTY_SEQUENCE => ResourceManager.GetString("MEDIAN_OF_EMPTY_SEQUENCE", Culture);

        /// <summary>
        ///   Looks up a localized string similar to must be greater than zero.
        /// </summary>
        public static string MUST_BE_GREATER_THAN_ZERO => ResourceManager.GetString("MUST_BE_GREATER_THAN_ZERO", Culture);

        /// <summary>
        ///   Looks up a localized string similar to must be less than.
        /// </summary>
        public static string MUST_BE_LESS_THAN => ResourceManager.GetString("MUST_BE_LESS_THAN", Culture);

        /// <summary>
        ///   Looks up a localized string similar to value must be greater than zero.
        /// </summary>
        public static string VALUE_MUST_BE_GREATER_THAN_ZERO => ResourceManager.GetString("VALUE_MUST_BE_GREATER_THAN_ZERO", Culture);
    }
}
