using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib
{
    /// <summary>
    /// A set of matched points from which the root mean square errors between the reference and comparison points are calculated.
    /// </summary>
    /// <typeparam name="T">Type to be tested for matching</typeparam>
    public class CorrespondingPointSet3D<T> : IEnumerable<T>
        where T : IMatchedPoint
    {
        #region Backing Fields
        /// <summary>
        /// Population is the default, so the divisor is n unless this is changed.
        /// </summary>
        bool m_UseSampleStandardDeviation = false;

        /// <summary>
        /// A hash set drops any point that compares equal to one already added, so Count can be
        /// lower than the number of points passed in.
        /// </summary>
        readonly HashSet<T> m_Points;

        /// <summary>
        /// Null means the value has not been calculated yet. Every one of these is filled by the
        /// same CalculateRMSE call.
        /// </summary>
        double? m_XdeltaRMSE;
        double? m_YdeltaRMSE;
        double? m_ZdeltaRMSE;
        double? m_OverallRMSE;
        #endregion

        #region Properties

        /// <summary>
        /// Choose whether to use standard deviation of a sample or the population. This will cause the RMSE calculations to update.
        /// </summary>
        /// <remarks>
        /// Default is to use the population.
        /// </remarks>
        public bool UseSampleStandardDeviation
        {
            get => m_UseSampleStandardDeviation;
            set
            {
                //Changing this value requires a recalculation. Clear all values and when they are recalculated
                //they will use the new value
                m_UseSampleStandardDeviation = value;

                // Clearing the cache forces the next read to recalculate with the new divisor.
                ClearCalculatedValues();
            }
        }

        /// <summary>
        /// Calculates and caches the x component's deltaRMSE
        /// </summary>
        public double XdeltaRMSE
        {
            get
            {
                // The first property read fills all four cached values, so reading the others
                // afterwards costs nothing.
                if (!m_XdeltaRMSE.HasValue)
                    CalculateRMSE();

                return m_XdeltaRMSE.Value;
            }
        }

        /// <summary>
        /// Calculates and caches the y component's deltaRMSE
        /// </summary>
        public double YdeltaRMSE
        {
            get
            {
                if (!m_YdeltaRMSE.HasValue)
                    CalculateRMSE();

                return m_YdeltaRMSE.Value;
            }
        }

        /// <summary>
        /// Calculates and caches the z component's deltaRMSE
        /// </summary>
        public double ZdeltaRMSE
        {
            get
            {
                if (!m_ZdeltaRMSE.HasValue)
                    CalculateRMSE();

                return m_ZdeltaRMSE.Value;
            }
        }

        /// <summary>
        /// Calculates and caches the overall 3D deltaRMSE
        /// </summary>
        public double OverallRMSE
        {
            get
            {
                if (!m_OverallRMSE.HasValue)
                    CalculateRMSE();

                return m_OverallRMSE.Value;
            }
        }

        public int Count => m_Points.Count;

        #endregion

        /// <summary>
        /// Constructor, requires a collection of matched points.
        /// </summary>
        /// <param name="points">A populated collection of type T.</param>
        public CorrespondingPointSet3D(IEnumerable<T> points)
        {
            if (points == null)
                throw new ArgumentNullException(nameof(points));

            // An empty input is rejected. Input that has only unmatched points is still accepted,
            // and its RMSE values are 0.
            if (points.Count() < 1)
                throw new ArgumentException(nameof(points));

            m_Points = new HashSet<T>(points);
        }


        #region Methods
        /// <summary>
        /// This ignores matched points that lack a comparison and/or reference point.
        /// </summary>
        void CalculateRMSE()
        {
            // The squared sums are added into these fields before they are turned into RMSE
            // values.
            m_XdeltaRMSE = 0;
            m_YdeltaRMSE = 0;
            m_ZdeltaRMSE = 0;

            // This is a deferred query, so it is re-run by each Count() and by the foreach loop
            // below.
            var matched = m_Points.Where(x => x.ComparisonPoint != null && x.ReferencePoint != null);

            // With no complete pairs every RMSE is 0, not NaN.
            if (matched != null && matched.Count() == 0)
            {
                m_OverallRMSE = 0;
                return;
            }

            foreach (IMatchedPoint mp in matched)
            {
                m_XdeltaRMSE += Math.Pow(mp.ReferencePoint.X - mp.ComparisonPoint.X, 2);
                m_YdeltaRMSE += Math.Pow(mp.ReferencePoint.Y - mp.ComparisonPoint.Y, 2);
                m_ZdeltaRMSE += Math.Pow(mp.ReferencePoint.Z - mp.ComparisonPoint.Z, 2);
            }

            // The divisor is never less than 1, so a sample of one pair divides by 1 instead of 0.
            // For example, 5 pairs give 4 when using the sample and 5 when using the population.
            int populationSize = Math.Max(m_UseSampleStandardDeviation ? matched.Count() - 1 : matched.Count(), 1);  //This could be the sample value or the population value depending on property

            m_XdeltaRMSE = Math.Sqrt(m_XdeltaRMSE.Value / populationSize);
            m_YdeltaRMSE = Math.Sqrt(m_YdeltaRMSE.Value / populationSize);
            m_ZdeltaRMSE = Math.Sqrt(m_ZdeltaRMSE.Value / populationSize);

            // Overall RMSE is the root of the sum of the squared axis RMSEs. For example, axis
            // values of 3, 4 and 0 give 5.
            m_OverallRMSE = Math.Sqrt(Math.Pow(m_XdeltaRMSE.Value, 2) + Math.Pow(m_YdeltaRMSE.Value, 2) + Math.Pow(m_ZdeltaRMSE.Value, 2)); ;
        }

        void ClearCalculatedValues()
        {
            m_XdeltaRMSE = null;
            m_YdeltaRMSE = null;
            m_ZdeltaRMSE = null;

            m_OverallRMSE = null;
        }

        #endregion

        #region IEnumerable
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public IEnumerator<T> GetEnumerator() => m_Points.GetEnumerator();
        #endregion
    }
}
