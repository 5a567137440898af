namespace LocalisationLib
{
    /// <summary>Messages of the mathematics library.</summary>
    public static class Mathematics
    {
        public static string MAGNITUDE_VERY_CLOSE_TO_ZERO => "The magnitude is very close to zero.";
        public static string MATRIX_COLUMNS_MUST_EQUAL_VECTOR_LENGTH => "The number of matrix columns must equal the vector length.";
        public static string MATRIX_NOT_3COLS => "The matrix does not have 3 columns.";
        public static string MATRIX_NOT_SQUARE => "The matrix is not square.";
        public static string MATRIX_ROWS_MUST_EQUAL_VECTOR_LENGTH => "The number of matrix rows must equal the vector length.";
        public static string MATRIX_SIZE_MUST_MATCH => "The matrix sizes must match.";
        public static string MEDIAN_OF_EMPTY_SEQUENCE => "The median of an empty sequence is undefined.";
        public static string MUST_BE_GREATER_THAN_ZERO => "The value must be greater than zero.";
        public static string MUST_BE_LESS_THAN => "The value must be less than {0}.";
        public static string VALUE_MUST_BE_GREATER_THAN_ZERO => "The value must be greater than zero.";
    }
}
