using PointsLib.Localisation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace PointsLib.FileTypes.CSV
{
    /// <summary>
    /// CSVLaserFile handles CSVLaserFile files.
    /// This file type is specified in >3.0.0 versions of the StripTools/
    /// ControlTools CSV files.
    /// </summary>
    [LaserFileType(".csv", typeof(LocalisationLib.FileTypes), "CSV_LASER_FILE")]
    public sealed class CSVLaserFile : LaserFile
    {
        #region FIELDS

        /// <summary>
        /// Whether end of file has been reached
        /// </summary>
        bool _eof;

        #endregion FIELDS

        #region CONSTRUCTORS

        /// <summary>
        /// Create a new instance of the CSVLaserFile parser
        /// </summary>
        /// <param name="path">Full path to a file.</param>
        public CSVLaserFile(string path)
            : base(path)
        {
            this._eof = false;
        }

       /// <summary>
       /// Desctructor which performs cleanup of the CSVLaserFile
       /// file instance.
       /// </summary>
        ~CSVLaserFile()
        {
            this.Dispose(false);
        }

        #endregion CONSTRUCTORS

        #region PointFile STUBS

        /// <summary>
        /// Sets up everything so that the file can be read.
        /// </summary>
        public override void OpenForReading()
        {
            if (!File.Exists(this.FilePath))
            {
                throw new FileNotFoundException("File not Found");
            }
            this._eof = false;
        }

       /// <summary>
       /// Close the last opened file.
       /// </summary>
        public override void Close()
        { }

        /// <summary>
        /// Read all the point cloud records from the opened laser file.
        /// </summary>
        /// <returns>points - all XYZ points in the file as a list.</returns>
        /// <exception cref="Exception">
        /// Thrown when an exception occurs while reading the 
        /// Laser file. Usually indicates the file format is incorrect.
        /// </exception>
        public override IReadOnlyList<PointCloudRecord> ReadNextGroup()
        {
            List<PointCloudRecord> points;
            try
            {
                // The whole file is read in one call; every line has to parse, or the read fails
                // as a whole.
                points = File.ReadLines(this.FilePath) //Return a sequence of lines (sequence read 1 at a time)
                .Select(line => new string(line.ToArray().Where(cha => !(cha == ' ')).ToArray())) //Remove Whitespace characters
                .Select(line => line.Split(',')) //Split on commas - if not in a list form it would have been 1 left over
                .Select(split_line => // generate a point cloud record with the remainder of the line if it exists i.e. count is less than minimum xyz only
                {
                    // A line with fewer than three fields throws an IndexOutOfRangeException,
                    // which is not turned into a FileFormatException; a blank line fails the same
                    // way.
                    PointCloudRecord point = new PointCloudRecord(double.Parse(split_line[0], CultureInfo.InvariantCulture),
                        double.Parse(split_line[1], CultureInfo.InvariantCulture),
                        double.Parse(split_line[2], CultureInfo.InvariantCulture));
                    // Colour is read only when at least six fields exist; with four or five fields
                    // the extra values are ignored.
                    if (split_line.Count() >= 6)
                    {
                        // The colour fields use the current culture, unlike the coordinates; a
                        // value above 255 raises an OverflowException, which is reported as a
                        // format error.
                        point.Red = byte.Parse(split_line[3]);
                        point.Green = byte.Parse(split_line[4]);
                        point.Blue = byte.Parse(split_line[5]);
                    }

                    return point;
                }).ToList();
            }
            catch (FormatException error)
            {
                throw new System.IO.FileFormatException(locals.FAILED_TO_READ_TEXTUAL_POINT_DATA, error);
            }
            catch (OverflowException error)
            {
                throw new System.IO.FileFormatException(locals.FAILED_TO_READ_TEXTUAL_POINT_DATA, error);
            }

            this._eof = true;

            return points;
        }

       /// <summary>
       /// Cleanup the unmanaged file reader objects.
       /// </summary>
       /// <param name="dispose_managed">Always false when called from the 
       /// LaserCL.Point.PointFile.Dispose(bool) method</param>
        protected override void Dispose(bool dispose_managed)
        { }

       /// <summary>
       /// Return boolean value is eof was reached in the last point file, read.
       /// </summary>
       /// <returns>bool - has eof been reached</returns>
        public override bool EOF()
        {
            return this._eof;
        }

        #endregion PointFile STUBS
    }
}
