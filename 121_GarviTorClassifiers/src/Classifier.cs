using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.Spatial;
using GarviTor.Utilities.Collections;

namespace GarviTor.Classifiers
{
    /// <summary>
    /// Tracks a class code per point plus two index lists, active and excluded; only the first
    /// ActiveIndicesCount and ExcludedIndicesCount entries of each array are meaningful, and the
    /// arrays may be longer.
    /// </summary>
    public class Classifier
    {
        #region Members

        /// <summary>
        /// Stores the current classification value for each point contained in pointCloudData.
        /// </summary>
        protected Byte[] m_Classifications;

        /// <summary>
        /// Stores the index in pointCloudData for each point which is currently active. It should have the
        /// same number of items as classifyData and <see cref="m_ActiveIndicesCount"/>.
        /// </summary>
        protected Int32[] m_ActiveIndices;

        /// <summary>
        /// Stores the index in pointCloudData for each point which is currently excluded from active processing. It
        /// should have the same number of items and classifyData and <see cref="m_ExcludedIndicesCount"/>.
        /// </summary>
        protected Int32[] m_ExcludedIndices;

        /// <summary>
        /// Stores the current number of active elements in <see cref="m_ActiveIndices"/>.
        /// </summary>
        protected Int32 m_ActiveIndicesCount;

        /// <summary>
        /// Stores the current number of active elements in <see cref="m_ExcludedIndices"/>.
        /// </summary>
        protected Int32 m_ExcludedIndicesCount;
        #endregion

        #region Public Properties
        public Byte[] Classifications { get { return m_Classifications;} }
        
        public Int32[] ActiveIndices { get { return m_ActiveIndices; } }

        public Int32 ActiveIndicesCount { get { return m_ActiveIndicesCount; } }

        public Int32[] ExcludedIndices { get { return m_ExcludedIndices; } }

        public Int32 ExcludedIndicesCount { get { return m_ExcludedIndicesCount; } }

        /// <summary>
        /// The arrays are stored as given, not copied, so callers that keep references see every
        /// in-place change until a resize replaces the array.
        /// </summary>
        public Classifier(Byte[] classifications, Int32[] activeIndices, Int32 activeIndicesCount, Int32[] excludedIndices, Int32 excludedIndicesCount)
        {
            m_Classifications = classifications;
            m_ActiveIndices = activeIndices;
            m_ActiveIndicesCount = activeIndicesCount;
            m_ExcludedIndices = excludedIndices;
            m_ExcludedIndicesCount = excludedIndicesCount;
        }

        #endregion

        #region Public Methods
        
        /// <summary>
        /// Adds the provided number of points to the classification store, including the <see cref="Classifications"/> and the <see cref="ActiveIndices"/>.
        /// </summary>
        /// <param name="numberOfAdditionalPoints"></param>
        public void AddNewData(Int32 numberOfAdditionalPoints)
        {
            // New points get indices following the current end of Classifications and are always
            // made active, never excluded.
            var newIndicesCount = m_ActiveIndicesCount + numberOfAdditionalPoints;
            var newIndex = m_Classifications.Length;

            // Assumes that the number of point from Classifications and ActiveIndices is the same and that ExcludedIndices 
            // is the one with the higher index number, which will already have been set

            Array.Resize(ref m_Classifications, m_Classifications.Length + numberOfAdditionalPoints);

            // Resizing to the new count drops any spare capacity past m_ActiveIndicesCount, so the
            // array length then matches the count.
            Array.Resize(ref m_ActiveIndices, newIndicesCount);

            // Example: with 10 classifications and 4 active, adding 3 writes indices 10, 11 and 12
            // into active slots 4 to 6.
            for (var i = m_ActiveIndicesCount; i < newIndicesCount; i++)
            {
                m_ActiveIndices[i] = newIndex;
                newIndex += 1;
            }

            m_ActiveIndicesCount = newIndicesCount;
        }

        #region ActiveIndices

        /// <summary>
        /// Removes the indices from <see cref="ActiveIndices"/> that are not in the indicesToRetain collection, indicesToRetain has Count size less or equal to RetainedIndicesCount
        /// </summary>
        /// <param name="indicesToRetain"></param>
        /// <param name="indicesToRetainCount"></param>
        public void RemoveActiveIndices(Int32[] indicesToRetain, Int32 indicesToRetainCount)
        {

            #region Check Classifications

            // Sorting only the counted prefix leaves stale tail entries where they are; the
            // compaction below needs ascending positions.
            if (indicesToRetain.Length == indicesToRetainCount)
            {
                Array.Sort(indicesToRetain);
            }
            else
            {
                Array.Sort(indicesToRetain, 0, indicesToRetainCount);
            }


            // No retained positions means nothing stays active; the block below then sees equal
            // counts and skips.
            if (indicesToRetainCount == 0)
            {
                m_ActiveIndicesCount = 0;
            }

            // indicesToRetain holds positions within ActiveIndices, not point indices, so each
            // retained entry is copied down to the front in order.
            if (indicesToRetainCount != m_ActiveIndicesCount)
            {
                var count = 0;

                // Skips the leading run where the position already equals its slot, as those
                // entries need no copy; for example, retaining 0, 1 and 4 copies only slot 4 into
                // slot 2.
                while (count < indicesToRetainCount && count == indicesToRetain[count])
                    count++;

                while (count < indicesToRetainCount)
                {
                    // Because the positions are sorted and distinct, the source is never before
                    // the target, so a later read never sees an overwritten slot.
                    m_ActiveIndices[count] = m_ActiveIndices[indicesToRetain[count]];
                    count++;
                }

                m_ActiveIndicesCount = indicesToRetainCount;
            }

            #endregion
        }

        /// <summary>
        /// Reclassifies the active indices from the indicesToNotReclassify collection.
        /// </summary>
        /// <param name="indicesToNotReclassify">A collection of <see cref="ActiveIndices"/> to exclude from reclassification.</param>
        /// <param name="indicesCount">The number of valid indices contained in the collection.</param>
        /// <param name="classification">The new classification for the classified points.</param>
        public void ReclassifyActiveIndices(Int32[] indicesToNotReclassify, Int32 indicesCount, Byte classification)
        {

            #region Check Classifications

            // An empty or zero-count list means every active point gets the new class.
            if (indicesCount < 1)
            {
                for (var i = 0; i < m_ActiveIndicesCount; i++)
                    m_Classifications[m_ActiveIndices[i]] = classification;
                
                return;
            }

            if (indicesToNotReclassify.Length == indicesCount)
            {
                Array.Sort(indicesToNotReclassify);
            }
            else
            {
                Array.Sort(indicesToNotReclassify, 0, indicesCount);
            }

            // This check runs after sorting, so the input array has already been reordered even
            // when the exception is thrown.
            if (indicesCount > m_ActiveIndicesCount)
            {
                throw new Exception(string.Format("There cannot be more indices to reclassify than there are items, indicesToRetainCount: {0}, RetainedIndicesCount {1}", indicesCount, m_ActiveIndicesCount));
            }


            // When every active position is kept, there is nothing to reclassify.
            if (indicesCount != m_ActiveIndicesCount)
            {
                //loop through all items of ranges within m_ActiveIndices, copying as we go

                var nextIndex = 0;
                var break1 = indicesToNotReclassify[nextIndex];
                var max = 0;

                // This walks the gaps between sorted kept positions and reclassifies each gap;
                // each kept position itself is stepped over by the extra increment of max.
                while (max < break1)
                {
                    m_Classifications[m_ActiveIndices[max]] = classification;
                    max += 1;
                }

                nextIndex += 1;
                // Example: with 6 active points and kept positions 1 and 4, positions 0, 2, 3 and
                // 5 are reclassified.
                max += 1;

                while (nextIndex < indicesCount)
                {
                    break1 = indicesToNotReclassify[nextIndex];

                    while (max < break1)
                    {
                        m_Classifications[m_ActiveIndices[max]] = classification;
                        max += 1;
                    }

                    max += 1;
                    nextIndex += 1;
                }

                while (max < ActiveIndicesCount)
                {
                    m_Classifications[m_ActiveIndices[max]] = classification;
                    max += 1;
                }


            }

            #endregion
        }

        /// <summary>
        /// This moves points between the active and excluded lists so that the excluded list
        /// matches the next set of class codes, touching only the codes that changed.
        /// </summary>
        public void UpdateExcludedIndicesByClassification(Byte[] previousExcludedClassifications, Byte[] nextExcludedClassifications, Byte? previousReclassificationValue)
        {
            if (previousExcludedClassifications.IsNullOrEmpty() && nextExcludedClassifications.IsNullOrEmpty())
                return;

            if (nextExcludedClassifications.IsNullOrEmpty())
            {
                // With no codes to exclude any more, every excluded point returns to the active
                // list.
                CombineActiveAndExcludedIndices();
                return;
            }

            if (previousExcludedClassifications.IsNullOrEmpty())
            {
                ExcludeClassifications(nextExcludedClassifications);
                return;
            }

            if (previousExcludedClassifications.SequenceEqual(nextExcludedClassifications))
            {
                // With an unchanged set, points just given the reclassification value may now
                // carry an excluded code, so they are moved out of the active list.
                if (previousReclassificationValue != null && nextExcludedClassifications.Contains(previousReclassificationValue.Value))
                    ExcludeClassifications(new[] { previousReclassificationValue.Value });
                
                return;
            }

            // Codes are included before new ones are excluded, so points that come back are then
            // checked against the new exclusions.
            IncludeClassifications(previousExcludedClassifications.Except(nextExcludedClassifications));
            ExcludeClassifications(nextExcludedClassifications.Except(previousExcludedClassifications));

            // Points just given the reclassification value may carry a code excluded in both sets,
            // so they are moved out of the active list too.
            if (previousReclassificationValue != null && previousExcludedClassifications.Contains(previousReclassificationValue.Value) && nextExcludedClassifications.Contains(previousReclassificationValue.Value))
                ExcludeClassifications(new[] { previousReclassificationValue.Value });
        }

        public void CombineActiveAndExcludedIndices()
        {
            //if there are no excluded indices do nothing
            if (m_ExcludedIndicesCount <= 0) 
                return;

            // Growing the array only when needed keeps any spare capacity; merged points are
            // appended after the active ones, so ordering is not preserved.
            if (m_ActiveIndicesCount + m_ExcludedIndicesCount > m_ActiveIndices.Length)
            {
                Array.Resize(ref m_ActiveIndices, m_ActiveIndicesCount + m_ExcludedIndicesCount);
            }

            Array.Copy(m_ExcludedIndices, 0, m_ActiveIndices, m_ActiveIndicesCount, m_ExcludedIndicesCount);
            m_ActiveIndicesCount += m_ExcludedIndicesCount;
            m_ExcludedIndicesCount = 0;
        }

        #endregion

        #endregion

        #region Ordering Methods
        public void OrderActiveIndicesByArrayValue<T>(ref T[] elements) where T : IComparable
        {
            // Trimming first keeps stale tail entries out of the ordering, because OrderBy sorts
            // the whole array.
            ResizeActiveIndices();

            var elementsToUse = elements;

            // Copying the ref parameter into a local is needed because a lambda cannot capture a
            // ref parameter.
            m_ActiveIndices = m_ActiveIndices.OrderBy(i => elementsToUse[i]).ToArray();
        }
        
        /// <summary>
        /// Orders the <see cref="ActiveIndices"/> based on points in the x, y or z axis, depending on which has the largest range, and returns been ordered by.
        /// </summary>
        /// <param name="cloudPoints">The cloud points containined the data to orderby.</param>
        /// <returns>The array used to orderby.</returns>
        public Double[] OrderActiveIndicesByLongestAxis(PointCloudData cloudPoints)
        {
            // Reads ActiveIndices[0] to seed the range, so at least one active point is required.
            var xMin = cloudPoints.XValues[ActiveIndices[0]];
            var xMax = xMin;

            var yMin = cloudPoints.YValues[ActiveIndices[0]];
            var yMax = yMin;

            var zMin = cloudPoints.ZValues[ActiveIndices[0]];
            var zMax = zMin;
                        
            /* Work out the range of each axis */
            for (var i = 0; i < ActiveIndicesCount; i++)
            {
                var xValue = cloudPoints.XValues[ActiveIndices[i]];
                xMin = Math.Min(xMin, xValue);
                xMax = Math.Max(xMax, xValue);

                var yValue = cloudPoints.YValues[ActiveIndices[i]];
                yMin = Math.Min(yMin, yValue);
                yMax = Math.Max(yMax, yValue);

                var zValue = cloudPoints.ZValues[ActiveIndices[i]];
                zMin = Math.Min(zMin, zValue);
                zMax = Math.Max(zMax, zValue);
            }

            var xRange = xMax - xMin;
            var yRange = yMax - yMin;
            var zRange = zMax - zMin;

            /* Work out which axis has the highest variability */

            var maxRange = Math.Max(Math.Max(xRange, yRange), zRange);

            Double[] orderByList = null;

            // On ties X is preferred over Y, and Y over Z.
            if (maxRange == xRange)
            {
                orderByList = cloudPoints.XValues;
            }
            else if (maxRange == yRange)
            {
                orderByList = cloudPoints.YValues;
            }
            else
            {
                orderByList = cloudPoints.ZValues;
            }

            OrderActiveIndicesByArrayValue(ref orderByList);

            // Returns the same coordinate array used for the ordering, so callers can look up
            // sorted values through ActiveIndices.
            return orderByList;
        }

        /// <summary>
        /// Orders the <see cref="ActiveIndices"/> by the index values.
        /// </summary>
        public void SortActiveIndices()
        {
            ResizeActiveIndices();

            Array.Sort(m_ActiveIndices);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shrinks the array to exactly the counted entries so whole-array operations ignore the
        /// tail.
        /// </summary>
        private void ResizeActiveIndices()
        {
            if (m_ActiveIndices.Length != m_ActiveIndicesCount)
            {
                Array.Resize(ref m_ActiveIndices, m_ActiveIndicesCount);
            }
        }

        private void ExcludeClassifications(IEnumerable<Byte> classificationsToExclude)
        {
            MoveByClassifications(classificationsToExclude, ref m_ActiveIndices, ref m_ActiveIndicesCount, ref m_ExcludedIndices, ref m_ExcludedIndicesCount);
        }

        private void IncludeClassifications(IEnumerable<Byte> classificationsToInclude)
        {
            MoveByClassifications(classificationsToInclude, ref m_ExcludedIndices, ref m_ExcludedIndicesCount, ref m_ActiveIndices, ref m_ActiveIndicesCount);
        }
        
        /// <summary>
        /// Stable in-place partition: points whose code is in the set are appended to `to`, and the
        /// rest are compacted to the front of `from` in their original order.
        /// </summary>
        private void MoveByClassifications(IEnumerable<byte> classificationsToMove, ref int[] from, ref int countOfFromIndices, ref int[] to, ref int countOfToIndices)
        {
            if (classificationsToMove.IsNullOrEmpty())
                return;

            //try and make sure that the resize does not occur inside the loop
            if (countOfToIndices + countOfFromIndices > to.Length)
            {
                // Sizing `to` for every source entry up front means no resize is needed inside the
                // loops.
                Array.Resize(ref to, countOfToIndices + countOfFromIndices);
            }

            var i = 0; //index from
            var j = 0; //index to
            // The first pass finds the first point to move; until then every kept point already
            // sits in place, so nothing is written.
            while (i < countOfFromIndices)
            {
                //if the index is before the point is moved then only i needs to advance
                if (classificationsToMove.Contains(m_Classifications[from[i]]))
                {
                    // After this first move, j trails i, so later kept points must be copied down.
                    to[countOfToIndices++] = from[i++];
                    break;
                }

                //the point will remain in the same place in from and to, so advance both pointers
                i++;
                j++;
            }

            //continue to parse all of the data in from
            while (i < countOfFromIndices)
            {
                //if the point is to be excluded
                if (classificationsToMove.Contains(m_Classifications[from[i]]))
                {
                    to[countOfToIndices++] = from[i];
                }
                else //keep the point
                {
                    from[j++] = from[i];
                }
                i++;
            }

            // j counts the kept entries; stale values remain past it in `from`.
            countOfFromIndices = j;
        }
        #endregion
    }
}
