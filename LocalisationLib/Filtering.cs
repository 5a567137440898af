namespace LocalisationLib
{
    /// <summary>Names and labels of the point filters.</summary>
    public static class Filtering
    {
        public static string FILTER_BY_DEVIATION => "Filter by deviation";
        public static string FILTER_BY_ECHO => "Filter by echo";
        public static string FILTER_BY_RANGE => "Filter by range";
        public static string FILTER_BY_REFLECTANCE => "Filter by reflectance";
        public static string FILTER_BY_SCALED_REFLECTANCE => "Filter by scaled reflectance";
        public static string STANDARD_DEV_WITHIN => "Within standard deviations:";
        public static string THRESHOLD_GREATER_THAN => "Greater than";
        public static string THRESHOLD_LESS_THAN => "Less than";
    }
}
