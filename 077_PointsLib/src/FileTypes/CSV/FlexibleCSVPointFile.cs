using PointsLib.Localisation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UtilitiesLib.Extensions;
using Utilities.Parsers;


namespace PointsLib.FileTypes.CSV
{
    /// <summary>
    /// A flexible CSV file which can use defined Point objects with a user definable column order
    /// </summary>
    public class FlexibleCSVPointFile<T>
    {
        private string m_Path;
        private const char s_DelimiterChar = ',';
        private const string s_Delimiter = ",";
        private const int s_DefaultPointTestIndex = 5;
        private int? m_DecimalPlaces = null;
        private Func<double, double> m_PointFormatter = null;
        
        /// <summary>
        /// A copy of the file path
        /// </summary>
        public string FilePath { get { return string.Copy(m_Path); } }

        /// <summary>
        /// The number of decimal places to write X/Y and Z coordinates to.
        /// If this value is set to null, the default is derived from the Double ToString() method.
        /// </summary>
        public int? DecimalPlaces
        {
            get { return m_DecimalPlaces; }
            set
            {
                m_DecimalPlaces = value;
                if (m_DecimalPlaces != null)
                {
                    // The formatter reads m_DecimalPlaces when it runs, not when it is created, so
                    // it always rounds to the current setting.
                    m_PointFormatter = (x) => x.Round((int)m_DecimalPlaces);
                }
                else
                {
                    m_PointFormatter = null;
                }
            }
        }

        /// <summary>
        /// The CSV column configuration
        /// </summary>
        public List<CSVColumn> Columns { get; set; } = new List<CSVColumn>();

        /// <summary>
        /// Get the column header as a comma seperated string
        /// </summary>
        public string Header
        {
            get
            {
                if (Columns != null)
                {
                    // The column names are joined in list order, so the header matches the order
                    // in which WriteFile writes values.
                    return String.Join(s_Delimiter, Columns.Select(x=>x.ColumnName));
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Checks all PropertyNames in <see cref="Columns"/> refer to a valid Property of the given type.
        /// </summary>
        /// <param name="type">The type to check is valid against <see cref="Columns"/> </param>
        /// <param name="columns">The columns to check for validity</param>
        public static bool CheckColumnTypeValidity(Type type, List<CSVColumn> columns)
        {
            if(type == null)
            { 
                throw new ArgumentException("type");
            }

            if(columns == null || columns.Count == 0)
            {
                throw new ArgumentException("columns");
            }

            // Only public properties are listed, so a column naming a non-public property fails
            // this check.
            var validProperties = type.GetProperties().Select(x => x.Name);
            return columns.Select(x => x.PropertyName).All(x => validProperties.Contains(x));
        }

        /// <summary>
        /// Initialises a new CSV file definition at the given location
        /// </summary>
        /// <param name="path">The path to a CSV file</param>
        /// <param name="useDefaultColumns">If true, the <see cref="Columns"/> property will be automatically populated with the first level properties of the given type for columns in the order they are defined. CSVNames and PropertyNames will be identical for each column.
        /// This is typically used for <see cref="Point"/> objects that are already instantiated and have a default column ordering defined by the user.
        /// </param>
        public FlexibleCSVPointFile(string path, bool useDefaultColumns = false)
        {
            m_Path = path;

            if (useDefaultColumns)
            {
                SetDefaultColumns();
            }
        }
        
        /// <summary>
        /// Read a file as points
        /// </summary>
        /// <param name="maxPointCount">The maximum desired number of points.</param>
        /// <param name="enforceColumns">If true, columns specified in <see cref="Columns"/> must be present in the CSV file header</param>
        public IReadOnlyList<T> Read(int maxPointCount = 0, bool enforceColumns = true, Action<double> reportProgress = null)
        {
            string[] fileLines;
            try
            {
                // The whole file is loaded into memory before parsing; only IOException is
                // wrapped, so other exceptions such as UnauthorizedAccessException pass through
                // unchanged.
                fileLines = File.ReadAllLines(FilePath);
            }
            catch (IOException ex)
            {
                throw new IOException(ErrorStrings.FILE_LOAD_WAS_UNSUCCESSFUL, ex);
            }

            return this.Parse(fileLines, maxPointCount, enforceColumns, reportProgress);
        }

        /// <summary>
        /// Parse a series of lines into a list of <see cref="Point"/> objects
        /// </summary>
        /// <param name="lines">A list of comma seperated strings</param>
        /// <param name="maxPointCount">The maximum number of points to read</param>
        /// <param name="enforceColumns">If true, columns specified in <see cref="Columns"/> must be present in the CSV file header</param>
        public IReadOnlyList<T> Parse(string[] lines, int maxPointCount = 0, bool enforceColumns = true, Action<double> reportProgress = null)
        {
            var points = new List<T>();

            if (enforceColumns)
            {
                if(!CheckColumnTypeValidity(typeof(T), Columns))
                {
                    throw new ArgumentException(ErrorStrings.COLUMNS_ARE_NOT_VALID_FOR_THE_OBJECT_TYPE);
                }
            }

            int headerCount = 0;
            // This can return null when every line is blank, and the check below handles that
            // case.
            var fileLines = RemoveTrailingBlankLines(lines);

            if (fileLines == null || fileLines.Length == 0 || (fileLines.Length == 1 && fileLines[0] == string.Empty))
            {
                throw new FileFormatException(String.Format(ErrorStrings.FILE_FORMAT_IS_INCORRECT_REASON, ErrorStrings.FILE_CONTAINS_NO_RECORDS));
            }
            
            // Set some default columns to read
            IEnumerable<ColumnIndex> columnIndices = Columns.Select((col, idx) => new ColumnIndex() { Column = col, Index = idx });

            // The first line is lower-cased before it is compared, so column names only match if
            // they are lower case in Columns.
            var line = fileLines.First().ToLower();
            HeaderLineStatus headerLineStatus = CheckHeaderLine(line);
            // Any recognised header, including a partial one, counts as one line to skip, so a
            // file with only a header holds no records.
            if (headerLineStatus != HeaderLineStatus.NoHeader)
            {
                headerCount = 1;

                if(fileLines.Length == 1)
                {
                    throw new FileFormatException(String.Format(ErrorStrings.FILE_FORMAT_IS_INCORRECT_REASON, ErrorStrings.FILE_CONTAINS_NO_RECORDS));
                }
            }

            // With an Exact match or no header, the positional indices set above are kept, so
            // column N of the file maps to Columns[N].
            if (headerLineStatus == HeaderLineStatus.DifferentColumnOrderWithAllColumns || headerLineStatus == HeaderLineStatus.SomeColumns)
            {
                string[] splitHeader = ParseLine(line);
                // This query is lazy, so a missing column only throws while Any() runs or while
                // the rows are parsed, and it is evaluated again for each row.
                columnIndices = Columns.Select((col, idx) =>
                {
                    var calculatedIdx = splitHeader.IndexOf(col.ColumnName);
                    if (calculatedIdx == -1)
                    {
                        if (enforceColumns)
                        {
                            throw new FileFormatException(String.Format(ErrorStrings.FILE_FORMAT_IS_INCORRECT_REASON, String.Format(ErrorStrings.CANNOT_FIND_EXPECTED_COLUMN_COLUMNNAME, col.ColumnName)));
                        }
                        // If we shouldn't enforce columns return null for this value
                        return null;
                    }
                    return new ColumnIndex() { Column = col, Index = calculatedIdx };
                }).Where(x => x != null);
                if(columnIndices == null || !columnIndices.Any())
                {
                    throw new FileFormatException(String.Format(ErrorStrings.FILE_FORMAT_IS_INCORRECT_REASON, ErrorStrings.NO_VALID_COLUMNS_COULD_BE_FOUND));
                }
            }

            // Calculate the skip factor, which for each pool will be the maximum number of loops before a loop point is included
            var skipFactor = (maxPointCount == 0) ? 1 :
                                        fileLines.Count() / maxPointCount;
            // When maxPointCount is larger than the line count, the division gives 0, and this
            // clamp makes every line be read.
            if (skipFactor < 1)
            {
                skipFactor = 1;
            }

            var realPointCount = fileLines.Count();
            double milestones = 100;
            // Example: 501 lines with a header gives a gap of 5, so progress is reported after
            // records 5, 10 and so on up to 500.
            var milestoneGap = ((double)(realPointCount - headerCount)) / milestones;
            var milestoneIncrements = Enumerable.Range(1, (int)milestones).Select(x => milestoneGap * x);

            int milestoneIdx = 0;

            try
            {
                // Start after the header line, if there is one
                for (int idx = headerCount; idx < realPointCount; idx += skipFactor)
                {
                    points.Add(CreateObjectFromLine(columnIndices, fileLines[idx], enforceColumns));

                    // Progress is reported as a whole percentage from 1 to 100. With a skip factor
                    // above 1, only one milestone is passed on each iteration, even if the count
                    // has moved past several.
                    if (reportProgress != null && idx + 1 - headerCount >= milestoneIncrements.ElementAt(milestoneIdx))
                    {
                        if (reportProgress != null)
                        {
                            reportProgress(++milestoneIdx);
                        }
                    }
                }
            }
            catch (IndexOutOfRangeException ex)
            {
                throw new FileFormatException(String.Format(ErrorStrings.FILE_FORMAT_IS_INCORRECT_REASON, ErrorStrings.A_LINE_HAS_TOO_FEW_VALUES), ex);
            }
            catch (ArgumentException ex)
            {
                throw new FileFormatException(String.Format(ErrorStrings.FILE_FORMAT_IS_INCORRECT_REASON, ErrorStrings.COLUMNS_ARE_NOT_VALID_FOR_THE_OBJECT_TYPE), ex);
            }
            catch (InvalidOperationException ex)
            {
                throw new FileFormatException(String.Format(ErrorStrings.FILE_FORMAT_IS_INCORRECT_REASON, ErrorStrings.UNABLE_TO_READ_FILE), ex);
            }

            return points;
        }
        
        /// <summary>
        /// Stores information about a related <see cref="CSVColumn"/> and the index of the column according to the header in the CSV file (<see cref="Index"/>)
        /// </summary>
        private class ColumnIndex
        {
            public CSVColumn Column { get; set; }
            public int Index { get; set; }
        }

        /// <summary>
        /// Write the given point objects to file
        /// </summary>
        public void WriteFile(IEnumerable<T> points)
        {
            WriteFile(points, this.FilePath);
        }

        /// <summary>
        /// Write the given point objects to file
        /// </summary>
        public void WriteFile(IEnumerable<T> points, string filePath)
        {
            var fileContents = new StringBuilder();
            var written = 0;
            const int writeBreak = 10000;

            // The header line is always written, even when there are no points.
            fileContents.AppendLine(this.Header);

            File.Delete(filePath);

            var linesSoFar = 0;
            foreach (var point in points)
            {
                linesSoFar++;
                written++;

                fileContents.AppendLine(String.Join(s_Delimiter, Columns.Select(col => GetValueForColumn(point, col))));

                // Rows are flushed in blocks of 10000 to limit memory use. Any existing file at
                // filePath is removed first, and each flush appends to the new file.
                if (linesSoFar >= writeBreak)
                {
                    linesSoFar = 0;
                    WriteStringBuilderToFile(fileContents, filePath);
                    fileContents = fileContents.Clear();
                }
            }

            if (linesSoFar > 0)
            {
                WriteStringBuilderToFile(fileContents, filePath);
            }
        }
        
        /// <summary>
        /// Checks if a file at the given location can be read based on this definition
        /// </summary>
        /// <returns>True if the file could be read, False otherwise</returns>
        public bool CanReadFile()
        {
            // This reads the whole file and returns true if at least one sampled record parses; a
            // load or format failure returns false.
            try
            {
                return this.Read(s_DefaultPointTestIndex, true).Count > 0;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Read the first point in the file, returning default if a single point could not be read.
        /// </summary>
        public T ReadFirstPoint()
        {
            // With maxPointCount 1 the skip factor equals the line count, so only the first record
            // is parsed.
            return Read(1).FirstOrDefault();
        }

        /// <summary>
        /// Sets <see cref="Columns"/> to the default state. 
        /// If T has properties, <see cref="Columns"/> will be a list of <see cref="CSVColumn"/>s that represent the properties.
        /// If T has no properties, <see cref="Columns"/> will remain empty.
        /// </summary>
        private void SetDefaultColumns()
        {
            var tType = typeof(T);
            PropertyInfo[] props = tType.GetProperties();

            if (props != null && props.Count() > 0)
            {
                // Each property's name is used as both the column name and the property name, in
                // the order reflection returns the properties.
                this.Columns = new List<CSVColumn>(props.Select(x => new CSVColumn(x.Name, x.Name, x.PropertyType)));
            }
        }

        /// <summary>
        /// Gets the string representation of the value from the given object instance matching the specified column
        /// </summary>
        /// <param name="point">The point to read from</param>
        /// <param name="column">The column to read the value for</param>
        private string GetValueForColumn(T point, CSVColumn column)
        {
            var prop = point.GetType().GetProperty(column.PropertyName);
            if (prop == null)
            {
                return String.Empty;
            }
            var value = prop.GetValue(point);
            if (value == null)
            {
                return String.Empty;
            }
            
            if (DecimalPlaces != null)
            {
                // Rounding applies only to properties named exactly X, Y or Z; the cast assumes
                // those properties hold a double.
                if (column.PropertyName == "X" || column.PropertyName == "Y" || column.PropertyName == "Z")
                {
                    value = m_PointFormatter((double)value);
                }
            }

            // The invariant culture keeps the decimal separator as '.', so it cannot clash with
            // the ',' delimiter.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Removes lines at the end that only contain empty or white space. If all lines contain empty or white space, returns null.
        /// </summary>
        /// <param name="lines">The full file contents</param>
        /// <returns>A string array with the blank lines removed, or possibly null if all lines are empty or contain only white space</returns>
        private string[] RemoveTrailingBlankLines(string[] lines)
        {
            if (lines == null || lines.Length == 0)
            {
                return lines;
            }

            for (int idx = lines.Length - 1; idx >= 0; idx--)
            {
                if (!String.IsNullOrWhiteSpace(lines[idx]))
                {
                    return lines.Take(idx + 1).ToArray();
                }
            }

            return null;
        }

        /// <summary>
        /// Parse a line as a list of values based on the delimiter
        /// </summary>
        /// <param name="line">The line to parse</param>
        /// <returns>An array of strings extracted from the line</returns>
        private string[] ParseLine(string line)
        {
            // The split does not handle quoting, so a value that contains a comma shifts every
            // later column.
            return line.Split(s_DelimiterChar).Select(x => x.Trim()).ToArray();
        }

        /// <summary>
        /// Write the contents of a string builder to a file
        /// </summary>
        private static void WriteStringBuilderToFile(StringBuilder fileContents, string fileName)
        {
            File.AppendAllText(fileName, fileContents.ToString());
        }

        /// <summary>
        /// Creates an instance of T from the given line.
        /// </summary>
        /// <param name="columnIndices">An array of indices where indices[x] identifies the index of the xth datapoint in the <paramref name="line"/></param>
        /// <param name="line">The delimited data to extract datapoints from</param>
        /// <param name="enforceColumns">If true, columns specified in <see cref="Columns"/> must be present in the CSV file header</param>
        private T CreateObjectFromLine(IEnumerable<ColumnIndex> columnIndices, string line, bool enforceColumns)
        {
            string[] values = ParseLine(line);
            // Instantiate an instance of T
            object point = Activator.CreateInstance(typeof(T));

            // Iterate through each column
            PropertyInfo prop;
            object parsedObj;
            string reason;
            foreach (ColumnIndex colIdx in columnIndices)
            {
                parsedObj = null;
                prop = typeof(T).GetProperty(colIdx.Column.PropertyName);

                // When columns are enforced, a short row is still indexed here, so the
                // IndexOutOfRangeException it raises is turned into a "too few values" error by
                // Parse.
                if (enforceColumns || colIdx.Index <= (values.Length - 1))
                {
                    // When columns are not enforced, a value that fails to parse leaves the
                    // property at its default instead of failing the row.
                    if (!GenericParsers.GenericParser(values[colIdx.Index], colIdx.Column.ColumnType, out parsedObj, out reason, true, CultureInfo.InvariantCulture))
                    {
                        if (enforceColumns)
                        {
                            throw new InvalidOperationException(reason);
                        }
                    }
                    else
                    {
                        prop.SetValue(point, parsedObj);
                    }
                }
            }
            return (T)point;
        }
        
        /// <summary>
        /// Represents whether a given line is a header
        /// </summary>
        private enum HeaderLineStatus
        {
            NoHeader = 0,
            DifferentColumnOrderWithAllColumns = 1,
            SomeColumns = 2,
            Exact = 3
        }
        
        /// <summary>
        /// Returns whether a line matches the expected header
        /// </summary>
        /// <param name="line">The line to check</param>
        private HeaderLineStatus CheckHeaderLine(string line)
        {
            var headerColumns = ParseLine(line);
            IEnumerable<string> specifiedColumnNames = Columns.Select(x => x.ColumnName); ;

            // An Exact match needs the same names in the same order; the whitespace around names
            // has already been trimmed.
            if (this.Header == String.Join(s_Delimiter, headerColumns))
            {
                return HeaderLineStatus.Exact;
            }
            else if (specifiedColumnNames.All(col => headerColumns.Contains(col)))
            {
                return HeaderLineStatus.DifferentColumnOrderWithAllColumns;
            }
            else if (headerColumns.Any(x => specifiedColumnNames.Contains(x)))
            {
                return HeaderLineStatus.SomeColumns;
            }

            return HeaderLineStatus.NoHeader;
        }
    }
}
