/*
 * Picks a point type for a set of CSV columns by testing an ordered list of column mappings and
 * returning the type of the first one whose columns are all present. A mapping still matches when
 * the file has extra columns, so the six-column mapping sits before the plain X/Y/Z one. In the
 * reverse order, every file holding x, y and z would resolve to PointXYZ.
 */
using PointsLib.Monitoring;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib.FileTypes.CSV
{
    public static class CSVColumnTypeMapper
    {
        private readonly static List<CSVColumnTypeMapping> s_TypeMappings = new List<CSVColumnTypeMapping>()
        {
            XYZEchoIntensityScanLineNumberMapping, XYZMapping
        };

        public static Type GetMappedType(List<CSVColumn> columns)
        {
            // Returns null when no mapping matches, for example a column list that lacks z.
            return s_TypeMappings.FirstOrDefault(x => x.MapsTo(columns))?.MappedType;
        }



        private static CSVColumnTypeMapping XYZMapping
        {
            get
            {
                return new CSVColumnTypeMapping(new List<CSVColumn>() { CSVColumnPresets.XCoordinate, CSVColumnPresets.YCoordinate, CSVColumnPresets.ZCoordinate }, typeof(PointXYZ));
            }
        }

        private static CSVColumnTypeMapping XYZEchoIntensityScanLineNumberMapping
        {
            get
            {
                return new CSVColumnTypeMapping(new List<CSVColumn>() { CSVColumnPresets.XCoordinate, CSVColumnPresets.YCoordinate, CSVColumnPresets.ZCoordinate, CSVColumnPresets.IntensityByte, CSVColumnPresets.EchoNumber, CSVColumnPresets.ScanLineNumber }, typeof(SR50Point));
            }
        }
    }

    internal class CSVColumnTypeMapping
    {
        List<CSVColumn> m_Columns;
        public Type MappedType { get; private set; }
        public CSVColumnTypeMapping(List<CSVColumn> columns, Type mappedType)
        {
            m_Columns = columns;
            MappedType = mappedType;
        }

        /// <summary>
        /// Containment goes through CSVColumn.Equals, so name, property and type must each match,
        /// while column order is ignored.
        /// </summary>
        public bool MapsTo(List<CSVColumn> columns)
        {
            return m_Columns.All(column => columns.Contains(column));
        }
    }
}
