using System.Linq;

namespace PointsLib.Images.ImageProcessing
{
    /// <summary>
    /// Represents the result of minimisation.
    /// </summary>
    public class BlockMinimum
    {
        /// <summary>
        /// Row in the reference matrix.
        /// </summary>
        public int ReferenceIndex { get; private set; }

        /// <summary>
        /// Row in the comparison matrix.
        /// </summary>
        public int ComparisonIndex { get; private set; }

        /// <summary>
        /// Delta value minimum.
        /// </summary>
        public double Minimum { get; private set; }

        /// <summary>
        /// Create an instance of <see cref="BlockMinimum"/>.
        /// </summary>
        /// <param name="referenceIndex"></param>
        /// <param name="comparisonIndex"></param>
        /// <param name="blockMinimum"></param>
        public BlockMinimum(int referenceIndex, int comparisonIndex, double blockMinimum)
        {
            // Minimum is the cell value at ReferenceIndex and ComparisonIndex, never above the
            // threshold the minimiser used.
            ReferenceIndex = referenceIndex;
            ComparisonIndex = comparisonIndex;
            Minimum = blockMinimum;
        }
    }

    /// <summary>
    /// Represents an object that can minimise the given data to one-to-one correspondence.
    /// </summary>
    public class Minimiser
    {
        /// <summary>
        /// Selected minimum column indices.
        /// </summary>
        private int[] m_SelectedColumnIndices;

        /// <summary>
        /// Input data.
        /// </summary>
        private double[,] m_Data;

        /// <summary>
        /// Store the ordered column indices for each row such that the minimum values to the maximum values are stored in order in an array. Use to while doing
        /// fit calculations where it reduces the number of complexity.
        /// </summary>
        private int[][] m_OrderedColumnIndices;

        /// <summary>
        /// Length of the row.
        /// </summary>
        private int m_DataRowLength;

        /// <summary>
        /// Length of the column.
        /// </summary>
        private int m_DataColumnLength;

        /// <summary>
        /// No match value.
        /// </summary>
        private const int s_NoMatchValue = -1;

        /// <summary>
        /// Maximum threshold value to use.
        /// </summary>
        private double m_MaximumThresholdValue;

        /// <summary>
        /// Results from the minimisation
        /// </summary>
        public BlockMinimum[] Results { get; private set; }

        #region Constructor

        /// <summary>
        /// Create an instance of <see cref="Minimiser"/>.
        /// </summary>
        /// <param name="data"></param>
        public Minimiser(double[,] data) : this(data, double.MaxValue)
        {
        }

        /// <summary>
        /// Create an instance of <see cref="Minimiser"/>.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="maximumThresholdValue"></param>
        public Minimiser(double[,] data, double maximumThresholdValue)
        {
            // Rows are reference entries and columns are comparison entries; each row ends with at
            // most one column and no column is shared by two rows.
            m_Data = data;
            m_DataRowLength = m_Data.GetLength(0);
            m_DataColumnLength = m_Data.GetLength(1);
            m_MaximumThresholdValue = maximumThresholdValue;
            // Sorted column lists are built lazily per row, only when that row has to be
            // reassigned.
            m_OrderedColumnIndices = new int[m_DataRowLength][];

            // Conflicts must be resolved before results are built, since results read the final
            // selections.
            FindTheMinimums();
            CreateResult();
        }

        #endregion


        #region Initial selection

        /// <summary>
        /// Find the initial minimums.
        /// </summary>
        /// <returns></returns>
        private int[] InitalMinimums()
        {
            int[] selectedColumnIndices = new int[m_DataRowLength];
            //find the minimum
            for (int i = 0; i < m_DataRowLength; i++)
            {
                // On equal values the first column wins because the comparison is strict; a row
                // whose values are all double.MaxValue or NaN keeps column 0 before the threshold
                // check.
                double minimumValue = double.MaxValue;
                for (int j = 0; j < m_DataColumnLength; j++)
                {
                    if (m_Data[i, j] < minimumValue)
                    {
                        minimumValue = m_Data[i, j];
                        selectedColumnIndices[i] = j;
                    }
                }
                // Rows whose best value exceeds the threshold get the no-match value and take no
                // part in conflict resolution.
                if (minimumValue > m_MaximumThresholdValue)//if the minimum value is greater than the maximum threshold value
                {
                    selectedColumnIndices[i] = s_NoMatchValue;//then there is no match
                }
            }
            return selectedColumnIndices;
        }

        #endregion
           

        #region Conflicting indices

        /// <summary>
        /// Create the selected columns count. 
        /// </summary>
        /// <returns></returns>
        private int[] CreateSelectedColumnCount()
        {
            int[] columnIndexCount = new int[m_DataColumnLength];

            for (int i = 0; i < m_DataRowLength; i++)
            {
                if (m_SelectedColumnIndices[i] != s_NoMatchValue)
                {
                    // Rows marked no-match are skipped so the -1 value is never used as an index.
                    columnIndexCount[m_SelectedColumnIndices[i]]++;
                }
            }

            return columnIndexCount;
        }

        /// <summary>
        /// Find the first duplicated column index by iterating through the <see cref="columnIndexCount"/>
        /// </summary>
        /// <param name="columnIndexCount"></param>
        /// <returns></returns>
        private int GetFirstDuplicatedColumn(int[] columnIndexCount)
        {
            for (int i = 0; i < columnIndexCount.Length; i++)
            {
                if (columnIndexCount[i] > 1)
                {
                    return i;
                }
            }

            // Returns the no-match value when every column is used at most once.
            return s_NoMatchValue;
        }

        /// <summary>
        /// Get the two rows that are using the same column index.
        /// </summary>
        /// <param name="columnIndex"></param>
        /// <param name="firstRowIndex"></param>
        /// <param name="secondRowIndex"></param>
        /// <returns></returns>
        private bool GetRowsUsingColumnIndex(int columnIndex, out int firstRowIndex, out int secondRowIndex)
        {
            bool wasFirstFound = false;
            firstRowIndex = -1;
            secondRowIndex = -1;

            for (int i = 0; i < m_SelectedColumnIndices.Length; i++)
            {
                if (m_SelectedColumnIndices[i] == columnIndex)
                {
                    if (!wasFirstFound)
                    {
                        firstRowIndex = i;
                        wasFirstFound = true;
                    }
                    else
                    {
                        secondRowIndex = i;
                        return true;
                    }
                }
            }

            // Returns false when fewer than two rows share the column; callers only ask for
            // columns counted more than once.
            return false;
        }

        #endregion


        #region Reassigning

        /// <summary>
        /// Get the ordered columns for the given row index.
        /// </summary>
        /// <param name="rowIndex"></param>
        private int[] GetOrderedColumnsForRow(int rowIndex)
        {
            if (m_OrderedColumnIndices[rowIndex] == null)
            {
                double[] valuesInRow = new double[m_DataColumnLength];
                for (int i = 0; i < m_DataColumnLength; i++)
                {
                    valuesInRow[i] = m_Data[rowIndex, i];
                }

                // Columns above the threshold are dropped, so a row can run out of candidates and
                // become unmatched; OrderBy is stable, so equal values keep column order.
                m_OrderedColumnIndices[rowIndex] = valuesInRow.Select((x, i) => (x, i)).Where(x => x.x <= m_MaximumThresholdValue).OrderBy(x => x.x).Select(x => x.i).ToArray();
            }
            return m_OrderedColumnIndices[rowIndex];
            
        }

        /// <summary>
        /// Determine whether the column index is already being used by another row index in the matrix.
        /// </summary>
        /// <param name="referenceRowIndex"></param>
        /// <param name="columnIndex"></param>
        /// <param name="duplicateRowIndex"></param>
        /// <returns></returns>
        private bool IsColumnAlreadyBeingUsed(int referenceRowIndex, int columnIndex, out int duplicateRowIndex)
        {
            for (int i = 0; i < m_DataRowLength; i++)
            {
                // The second test compares a loop index with -1 and is always true; only the first
                // test has effect.
                if (referenceRowIndex != i && i != s_NoMatchValue)
                {
                    if (m_SelectedColumnIndices[i] == columnIndex)
                    {
                        duplicateRowIndex = i;
                        return true;
                    }
                }
            }
            duplicateRowIndex = s_NoMatchValue;
            return false;
        }

        /// <summary>
        /// Find the best fit column for the given <paramref name="referenceRowIndex"/>.
        /// </summary>
        /// <param name="referenceRowIndex"></param>
        /// <param name="newColumnIndex"></param>
        /// <returns></returns>
        private bool FindBestFitColumn(int referenceRowIndex, out int newColumnIndex)
        {
            int[] orderedColumns = GetOrderedColumnsForRow(referenceRowIndex);
            foreach (var index in orderedColumns)
            {
                // A free column is taken at once; a used one is taken only when this row's value
                // is strictly smaller than the current owner's, which displaces that owner into a
                // new conflict next pass.
                if (!IsColumnAlreadyBeingUsed(referenceRowIndex, index, out int duplicateRowIndex))
                {
                    newColumnIndex = index;
                    return true;
                }
                else if (m_Data[referenceRowIndex, index] < m_Data[duplicateRowIndex, index])
                {
                    newColumnIndex = index;
                    return true;
                }
            }
            newColumnIndex = s_NoMatchValue;
            return false;
        }
        #endregion


        #region Forcing one-to-one correspondence

        /// <summary>
        /// Update the minimum values in the matrix.
        /// </summary>
        /// <param name="referenceRowIndex"></param>
        /// <param name="duplicateColumnIndex"></param>
        /// <param name="columnIndexCount"></param>
        private void UpdateMinimum(int referenceRowIndex, int duplicateColumnIndex, ref int[] columnIndexCount)
        {
            if (FindBestFitColumn(referenceRowIndex, out int newColumnIndex))//if a best fit was found for the duplicate column
            {
                // The count array is updated in place, though the loop rebuilds it from the
                // selections on its next check.
                columnIndexCount[duplicateColumnIndex]--;
                columnIndexCount[newColumnIndex]++;
                m_SelectedColumnIndices[referenceRowIndex] = newColumnIndex;
            }
            else
            {
                columnIndexCount[duplicateColumnIndex]--;
                // With no acceptable column left, the row gives up its match rather than keeping a
                // shared column.
                m_SelectedColumnIndices[referenceRowIndex] = s_NoMatchValue;
            }
        }

        /// <summary>
        /// Find the minimums resolving row index conflicts. I.e. ensure 1-to-1 correspondence between row and column.
        /// </summary>
        private void FindTheMinimums()
        {
            m_SelectedColumnIndices = InitalMinimums();

            int[] columnIndexCount;
            // Repeats until every column is used at most once; each pass moves or drops one row of
            // the first duplicated column.
            while ((columnIndexCount = CreateSelectedColumnCount()).Any(x => x > 1))
            {
                int duplicateIndex = GetFirstDuplicatedColumn(columnIndexCount);//find the first repeated column
                GetRowsUsingColumnIndex(duplicateIndex, out int rowIndexUsingDuplicatedIndex, out int rowIndexUsingLargerDuplicatedIndex);

                // The row with the larger or equal value gives the column up, e.g. values 2.0 and
                // 0.5 leave the column with the 0.5 row; on a tie the earlier row moves.
                if (m_Data[rowIndexUsingDuplicatedIndex, duplicateIndex] >= m_Data[rowIndexUsingLargerDuplicatedIndex, duplicateIndex])//assigns the correct index to the column which matches it, use the one column that is being used twice
                {
                    UpdateMinimum(rowIndexUsingDuplicatedIndex, duplicateIndex, ref columnIndexCount);//shift the index for the larger column to the next possible index if required
                }
                else
                {
                    UpdateMinimum(rowIndexUsingLargerDuplicatedIndex, duplicateIndex, ref columnIndexCount);//shift the index for the larger column to the next possible index if required
                }
            }
        }

        #endregion


        #region Getting the results

        /// <summary>
        /// Create the final results created based on the values in the result matrix.
        /// </summary>
        private void CreateResult()
        {
            // Unmatched rows leave null entries, so Results always has one slot per row and
            // callers count nulls as no-matches.
            Results = new BlockMinimum[m_DataRowLength];
            for (int i = 0; i < m_DataRowLength; i++)
            {
                int columnSelectedIndex = m_SelectedColumnIndices[i];
                if (columnSelectedIndex != s_NoMatchValue)
                {
                    double minimumValue = m_Data[i, columnSelectedIndex];
                    // Repeats the threshold check so a selection above the threshold is never
                    // reported.
                    if (minimumValue <= m_MaximumThresholdValue)
                    {
                        Results[i] = new BlockMinimum(i, columnSelectedIndex, minimumValue);
                    }
                }
            }
        }

        #endregion
    }
}
