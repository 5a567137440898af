using PointsLib.FileTypes.CSV;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib.FileTypes.FlexibleCSV
{
    /// <summary>
    /// Creator class to ensure column types are setup right
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class FlexibleCSVFactory<T>
    {
        /// <summary>
        /// Returns a configured FlexibleCSV file to expect XYZ values only
        /// </summary>
        /// <param name="path">File path to use</param>
        /// <returns></returns>
        public static FlexibleCSVPointFile<T> NewXYZCSVFile(string path)
        {
            // The column order sets the expected field order in each CSV line.
            return CreatePointFile(path, new List<CSVColumn>
            {
                CSVColumnPresets.XCoordinate,
                CSVColumnPresets.YCoordinate,
                CSVColumnPresets.ZCoordinate
            });
        }

        /// <summary>
        /// Generates the SR50 type FlexibleCSV
        /// </summary>
        /// <param name="path">Path of the file we are to read from</param>
        /// <returns></returns>
        public static FlexibleCSVPointFile<T> NewSR50CSVFile(string path)
        {
            return CreatePointFile(path, new List<CSVColumn>
            {
                CSVColumnPresets.XCoordinate,
                CSVColumnPresets.YCoordinate,
                CSVColumnPresets.ZCoordinate,
                CSVColumnPresets.IntensityByte,
                CSVColumnPresets.EchoNumber,
                CSVColumnPresets.ScanLineNumber
            });
        }

        /// <summary>
        /// Generates a file that has interesity and point tagging encoded.
        /// </summary>
        /// <param name="path">Path of the file we are to read from</param>
        /// <returns></returns>
        public static FlexibleCSVPointFile<T> NewIntensityTaggedPointCSVFile(string path)
        {
            return CreatePointFile(path, new List<CSVColumn>
            {
                CSVColumnPresets.XCoordinate,
                CSVColumnPresets.YCoordinate,
                CSVColumnPresets.ZCoordinate,
                CSVColumnPresets.IntensityByte,
                CSVColumnPresets.UserDataByte
            });
        }


        /// <summary>
        /// Generates a displaced point CSV file that show X/Y/Z as usual, but treats the intensity as a displacement factor in mm
        /// </summary>
        /// <param name="path">Path of the file we are to read from</param>
        /// <returns></returns>
        public static FlexibleCSVPointFile<T> NewDisplacedPointCSVFile(string path)
        {
            return CreatePointFile(path, new List<CSVColumn>
            {
                CSVColumnPresets.XCoordinate,
                CSVColumnPresets.YCoordinate,
                CSVColumnPresets.ZCoordinate,
                CSVColumnPresets.IntensityByte,
                CSVColumnPresets.Displacement
            });
        }

        /// <summary>
        /// Generates a displaced point CSV file that show the name, value and transpoed name and X/Y/Z values of the target.
        /// </summary>
        /// <param name="path">Path of the file we are to read from</param>
        /// <returns></returns>
        public static FlexibleCSVPointFile<T> NewTargetControlCSVFile(string path)
        {
            return CreatePointFile(path, new List<CSVColumn>
            {
                CSVColumnPresets.Name,
                CSVColumnPresets.XCoordinate,
                CSVColumnPresets.YCoordinate,
                CSVColumnPresets.ZCoordinate
            });
        }

        private static FlexibleCSVPointFile<T> CreatePointFile(string path, List<CSVColumn> columns)
        {
            // The columns are assigned before validation, so the check covers the final layout,
            // and a mismatch with T throws before any file is read.
            FlexibleCSVPointFile<T> file = new FlexibleCSVPointFile<T>(path, false);
            file.Columns = columns;

            if (!FlexibleCSVPointFile<T>.CheckColumnTypeValidity(typeof(T), file.Columns))
            {
                throw new ArgumentException("CSV Point Type not valid for this combination of columns");
            }
            return file;
        }
    }

}
