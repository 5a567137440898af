/*
 * Describes CSV columns by a header name, a target property name and a value type, and supplies
 * ready-made column descriptions for point fields. Each preset getter builds a new CSVColumn on
 * every access. Presets are therefore matched by the value equality in Equals rather than by
 * reference, which lets a list of parsed columns be checked against presets with List.Contains.
 */
using System;

namespace PointsLib.FileTypes.CSV
{
    /// <summary>
    /// Column names are stored lower-cased while property names keep their case, so columns built
    /// from "X"/"X" and "x"/"x" share the column name "x" but still differ by property name.
    /// </summary>
    public class CSVColumn
    {
        public CSVColumn(string columnName, string propertyName, Type columnType)
        {
            // Lower-casing here makes name matching case-insensitive for the column name alone;
            // for example "Intensity" is stored as "intensity".
            ColumnName = columnName.ToLower();
            PropertyName = propertyName;
            ColumnType = columnType;
        }

        public string ColumnName
        {
            get;
            private set;
        }

        public string PropertyName
        {
            get;
            private set;
        }

        public Type ColumnType
        {
            get;
            private set;
        }

        /// <summary>
        /// Two CSVColumn instances are equal only when name, property name and type all match, so
        /// the same header with a different ColumnType (int instead of byte for Intensity) is a
        /// different column. Any other kind of object falls back to the base comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(obj is CSVColumn)
            {
                var oPointIndex = (CSVColumn)obj;

                return oPointIndex.ColumnName == ColumnName && oPointIndex.PropertyName == PropertyName && oPointIndex.ColumnType == ColumnType;
            }

            return base.Equals(obj);
        }
    }

    public static class CSVColumnPresets
    {
        public static CSVColumn XCoordinate
        {
            get
            {
                return new CSVColumn("X", "X", typeof(double));
            }
        }

        public static CSVColumn YCoordinate
        {
            get
            {
                return new CSVColumn("Y", "Y", typeof(double));
            }
        }

        public static CSVColumn ZCoordinate
        {
            get
            {
                return new CSVColumn("Z", "Z", typeof(double));
            }
        }

        public static CSVColumn Roll
        {
            get
            {
                return new CSVColumn("Roll", "Roll", typeof(double));
            }
        }

        public static CSVColumn Pitch
        {
            get
            {
                return new CSVColumn("Pitch", "Pitch", typeof(double));
            }
        }

        public static CSVColumn Heading
        {
            get
            {
                return new CSVColumn("Heading", "Heading", typeof(double));
            }
        }

        /// <summary>
        /// Intensity is typed as byte here, so a column list must carry byte for intensity to
        /// satisfy any mapping built from this preset.
        /// </summary>
        public static CSVColumn IntensityByte
        {
            get
            {
                return new CSVColumn("Intensity", "Intensity", typeof(byte));
            }
        }

        public static CSVColumn EchoNumber
        {
            get
            {
                return new CSVColumn("EchoNumber", "EchoNumber", typeof(int));
            }
        }

        public static CSVColumn ScanLineNumber
        {
            get
            {
                return new CSVColumn("ScanLineNumber", "ScanLineNumber", typeof(int));
            }
        }

        public static CSVColumn Name
        {
            get
            {
                return new CSVColumn("Name", "Name", typeof(string));
            }
        }

        public static CSVColumn UserDataByte
        {
            get
            {
                return new CSVColumn("UserData", "UserData", typeof(string));
            }
        }

        public static CSVColumn Displacement
        {
            get
            {
                return new CSVColumn("Displacement", "Displacement", typeof(string));
            }
        }
    }
}
