/*
 * Pairs control points from a reference scan with control points from a comparison scan by
 * comparing each point's distances to its own neighbours, then prunes points until a one-to-one
 * pairing passes. Each pass builds a fitness matrix (rows are reference points, columns comparison
 * points, lower is better) and a matching matrix of unmatched-distance counts. It then drops rows
 * or columns with no usable entry, or else removes the one point with the worst best fit from
 * whichever list is longer. When the lists are the same length, a Minimiser over the matrix picks
 * the pairing and Matches is filled from it. The working lists, both matrices and Matches are
 * instance state shared by the helpers, so the matrices must be rebuilt after any removal before
 * indices are read again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PointsLib.Localisation;
using System.Threading;
using UtilitiesLib.Logs;

namespace PointsLib.Images.ImageProcessing
{
    public class ControlPointMatching
    {
        /// <summary>
        /// Working copies of the inputs; points are removed from these lists, and a point's current
        /// index is its row or column in m_BestFits.
        /// </summary>
        protected IList<I3DCoordinate> m_ReferenceControlPoints;
        protected IList<I3DCoordinate> m_ComparisonControlPoints;

        /// <summary>
        /// Fitness per reference (row) and comparison (column) pair, where double.MaxValue marks a
        /// pair with no possible match; CalculateBestFits replaces it whole.
        /// </summary>
        private double[,] m_BestFits = null;
        /// <summary>
        /// Same shape as m_BestFits and holds, for each pair, the NumberOfNoMatches returned with
        /// its fitness; only CheckForUnmatchedDistances reads it.
        /// </summary>
        private int[,] m_NumberOfNullDistanceMatches;

        /// <summary>
        /// Fewest points either list may keep; each point's required number of matching distances
        /// is one less, so the default 4 gives 3.
        /// </summary>
        public int MinimumControlPoints { get; set; } = 4;
        /// <summary>
        /// Passed to every PointDistances as its MaxAcceptableMatchingDistance.
        /// </summary>
        public double MaxMatchingDistance { get; set; } = 0.1;
        /// <summary>
        /// Replaced by SetPoints; after a false return it can hold the pairing of the points left
        /// when matching stopped, and it keeps its earlier value (null on a new instance) if
        /// SetPoints never ran.
        /// </summary>
        public IList<PointMatchWithFitness> Matches { get; private set; }

        public ControlPointMatching() {}

        /// <summary>
        /// Returns true with Matches set once every Minimiser result is present and no chosen pair
        /// has unmatched distances. Returns false with a message when a list falls below
        /// MinimumControlPoints, when no point can be removed, or on cancellation. Each pass either
        /// succeeds, returns or removes at least one point, so the loop ends. For example, 6
        /// reference and 5 comparison points with no empty rows or columns lose the reference point
        /// with the worst best fit, and the next pass compares 5 against 5.
        /// </summary>
        public bool MatchPoints(IEnumerable<I3DCoordinate> referencePoints, IEnumerable<I3DCoordinate> comparisonPoints,
                                    out string errorMessage, CancellationToken cancellationToken)
        {
            // ToList copies the inputs, so pruning never alters the caller's sequences.
            m_ReferenceControlPoints = referencePoints.ToList();
            m_ComparisonControlPoints = comparisonPoints.ToList();

            bool result = false;

            while (!result && !cancellationToken.IsCancellationRequested)
            {
                // Rebuilt at the start of each pass because the previous pass may have removed
                // points and shifted indices.
                CalculateBestFits(cancellationToken);

                // A cancelled rebuild can leave the matrix partly filled, so it must not be read.
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                // Set when either sweep removes points; single-point pruning is then skipped until
                // the next pass rebuilds the matrix for the shorter lists.
                bool anyPointsRemoved = false;
                //Look for sets of points that are too far away from each other;
                if (RemoveReferencePointsWithNoMatches())
                {
                    anyPointsRemoved = true;
                    // Below the minimum the survivors are still paired into Matches as a
                    // best-effort result before failing.
                    if (!CheckValidNumberOfPoints(m_ReferenceControlPoints ))
                    {
                        if (m_ReferenceControlPoints .Count > 0)
                        {
                            CalculateBestFits(cancellationToken);
                            if (cancellationToken.IsCancellationRequested)
                            {
                                // continue re-tests the loop condition, which now ends the loop
                                // and reports cancellation.
                                continue;
                            }

                            var minimiserForValidCheck = new Minimiser(m_BestFits);
                            SetPoints(minimiserForValidCheck.Results);
                        }
                        errorMessage = "Too few control points in the reference scan - No matches found.";
                        return false;
                    }
                }

                // The column sweep reads the matrix built at the top of this pass; its column
                // indices still match the comparison list because only reference rows may have
                // changed.
                if (RemoveComparisonPointsWithNoMatches())
                {
                    anyPointsRemoved = true;
                    if (!CheckValidNumberOfPoints(m_ComparisonControlPoints ))
                    {
                        if (m_ComparisonControlPoints.Count > 0)
                        {
                            CalculateBestFits(cancellationToken);
                            if (cancellationToken.IsCancellationRequested)
                            {
                                continue;
                            }

                            var minimiserForValidCheck = new Minimiser(m_BestFits);
                            SetPoints(minimiserForValidCheck.Results);
                        }
                        errorMessage = "Too few control points in the comparison scan - No matches found.";
                        return false;
                    }
                }

                // Only reached when both lists still match the current matrix.
                if (!anyPointsRemoved)
                {
                    if (m_ComparisonControlPoints .Count == m_ReferenceControlPoints .Count)
                    {
                        var minimiser = new Minimiser(m_BestFits);

                        // A null result is a point left unpaired, and a nonzero unmatched-distance
                        // count marks a weak chosen pair; either way the comparison point with the
                        // worst best fit is removed. The null test runs first, so
                        // CheckForUnmatchedDistances only receives arrays without nulls.
                        if (minimiser.Results.Where(x => x == null).Count() > 0 || CheckForUnmatchedDistances(minimiser.Results))
                        {
                            if (!RemoveComparisonPoint(out errorMessage))
                            {
                                if (m_ComparisonControlPoints .Count > 0)
                                {
                                    CalculateBestFits(cancellationToken);
                                    if (cancellationToken.IsCancellationRequested)
                                    {
                                        continue;
                                    }

                                    minimiser = new Minimiser(m_BestFits);
                                    SetPoints(minimiser.Results);
                                }
                                return false;
                            }
                        }
                        else
                        {
                            // The matrix was built for these exact lists this pass, so the block
                            // indices are valid.
                            SetPoints(minimiser.Results);
                            result = true;
                        }
                    }

                    else if (m_ComparisonControlPoints .Count > m_ReferenceControlPoints .Count)
                    {
                        // More comparison than reference points, so the comparison point with the
                        // worst best fit goes and the counts move toward equal.
                        if (!RemoveComparisonPoint(out errorMessage))
                        {
                            if (m_ComparisonControlPoints .Count > 0)
                            {
                                CalculateBestFits(cancellationToken);
                                if (cancellationToken.IsCancellationRequested)
                                {
                                    continue;
                                }

                                var minimiser = new Minimiser(m_BestFits);
                                SetPoints(minimiser.Results);
                            }
                            return false;
                        }
                    }
                    else if (m_ComparisonControlPoints .Count < m_ReferenceControlPoints .Count)
                    {
                        // Mirror case: fewer comparison points, so the reference point with the
                        // worst best fit is removed.
                        if (!RemoveReferencePoint(out errorMessage))
                        {
                            if (m_ReferenceControlPoints.Count > 0)
                            {
                                CalculateBestFits(cancellationToken);
                                if (cancellationToken.IsCancellationRequested)
                                {
                                    continue;
                                }

                                var minimiser = new Minimiser(m_BestFits);
                                SetPoints(minimiser.Results);
                            }
                            return false;
                        }
                    }
                }
            }

            if (cancellationToken.IsCancellationRequested)
            {
                errorMessage = "Matching has been cancelled";
                return false;
            }
            errorMessage = string.Empty;
            return true;
        }

        private void RemovePoint(int index, IList<I3DCoordinate> pointList)
        {
            pointList.RemoveAt(index);
        }

        /// <summary>
        /// Removes in descending index order so earlier removals don't shift later ones; indices
        /// {1, 3} on five points remove index 3, then index 1.
        /// </summary>
        private void RemovePoints(IEnumerable<int> indices, IList<I3DCoordinate> pointList)
        {
            foreach (int index in indices.OrderByDescending(x => x))
            {
                pointList.RemoveAt(index);
            }
        }

        /// <summary>
        /// Collects every reference row whose entries are all double.MaxValue and removes those
        /// points; returns true when any were removed.
        /// </summary>
        private bool RemoveReferencePointsWithNoMatches()
        {
            List<int> indices = new List<int>();
            for (int i = 0; i < m_BestFits.GetLength(0); i++)
            {
                bool possibleMatches = false;
                for (int j = 0; j < m_BestFits.GetLength(1); j++)
                {
                    if (m_BestFits[i, j] != double.MaxValue)
                    {
                        possibleMatches = true;
                    }
                }
                if (!possibleMatches)
                    indices.Add(i);
            }

            if (indices.Count() > 0)
            {
                RemovePoints(indices, m_ReferenceControlPoints );
                return true;
            }
            return false;
        }

        /// <summary>
        /// Column counterpart of the row sweep: a comparison point is removed when no reference
        /// point can match it.
        /// </summary>
        private bool RemoveComparisonPointsWithNoMatches()
        {
            List<int> indices = new List<int>();
            for (int i = 0; i < m_BestFits.GetLength(1); i++)
            {
                bool possibleMatches = false;
                for (int j = 0; j < m_BestFits.GetLength(0); j++)
                {
                    if (m_BestFits[j, i] != double.MaxValue)
                    {
                        possibleMatches = true;
                    }
                }
                if (!possibleMatches)
                    indices.Add(i);
            }

            if (indices.Count() > 0)
            {
                RemovePoints(indices, m_ComparisonControlPoints );
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses &gt;=, so exactly MinimumControlPoints points is enough.
        /// </summary>
        private bool CheckValidNumberOfPoints(IList<I3DCoordinate> points)
        {
            return points.Count() >= MinimumControlPoints;
        }

        /// <summary>
        /// Builds the reference distance sets first, then the comparison sets, and compares each
        /// reference set with each comparison set, so n reference and m comparison points give an
        /// n×m matrix. On cancellation it returns early, leaving the fields unchanged or newly
        /// allocated and partly filled.
        /// </summary>
        private void CalculateBestFits(CancellationToken cancellationToken)
        {
            var referenceDistances = DistancesBetweenPoints(m_ReferenceControlPoints , cancellationToken);
            if (cancellationToken.IsCancellationRequested) return;
            var comparisonDistances = DistancesBetweenPoints(m_ComparisonControlPoints , cancellationToken);
            if (cancellationToken.IsCancellationRequested) return;
            m_BestFits = new double[referenceDistances.Count, comparisonDistances.Count];
            m_NumberOfNullDistanceMatches = new int[referenceDistances.Count, comparisonDistances.Count];
            for (int i = 0; i < referenceDistances.Count; i++)
            {
                for (int j = 0; j < comparisonDistances.Count; j++)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }
                    var fitness = referenceDistances[i].CalculateFitnessValue(comparisonDistances[j]);
                    m_BestFits[i, j] = fitness.Fitness;
                    m_NumberOfNullDistanceMatches[i, j] = fitness.NumberOfNoMatches;
                }
            }
        }

        /// <summary>
        /// Lowest fitness in the row; double.MaxValue when every entry is double.MaxValue or the
        /// row has no columns.
        /// </summary>
        private double FindBestReferencePointFitnessValue(int referencePointIndex)
        {
            double result = double.MaxValue;
            for (int i = 0; i < m_BestFits.GetLength(1); i++)
            {
                if (m_BestFits[referencePointIndex, i] < result)
                {
                    result = m_BestFits[referencePointIndex, i];
                }
            }
            return result;
        }

        /// <summary>
        /// Picks the row whose lowest fitness is highest, meaning the point that fits nothing well;
        /// the strict &gt; keeps the first row on ties. Row minima of 0.02, 0.5 and 0.1 give index
        /// 1. Starting from Double.MinValue lets any ordinary minimum win the first comparison.
        /// </summary>
        private bool FindReferencePointWithWorstBestMatch(out int referencePointIndex)
        {
            referencePointIndex = -1;
            double wostFitness = Double.MinValue;
            for (int i = 0; i < m_BestFits.GetLength(0); i++)
            {
                double value = FindBestReferencePointFitnessValue(i);
                if (value > wostFitness)
                {
                    wostFitness = value;
                    referencePointIndex = i;
                }
            }
            return referencePointIndex > -1;
        }

        private double FindBestComparisonPointFitnessValue(int comparisonPointIndex)
        {
            double result = double.MaxValue;
            for (int i = 0; i < m_BestFits.GetLength(0); i++)
            {
                if (m_BestFits[i, comparisonPointIndex] < result)
                {
                    result = m_BestFits[i, comparisonPointIndex];
                }
            }
            return result;
        }

        /// <summary>
        /// Column counterpart: picks the comparison point whose lowest fitness over all reference
        /// points is highest.
        /// </summary>
        private bool FindComparisonPointWithWorstBestMatch(out int comparisonPointIndex)
        {
            comparisonPointIndex = -1;
            double worstFitness = Double.MinValue;
            for (int j = 0; j < m_BestFits.GetLength(1); j++)
            {
                double value = FindBestComparisonPointFitnessValue(j);
                if (value > worstFitness)
                {
                    worstFitness = value;
                    comparisonPointIndex = j;
                }
            }
            return comparisonPointIndex > -1;
        }

        /// <summary>
        /// Builds a fresh Matches list and skips null blocks; the block indices must refer to the
        /// current lists and m_BestFits, so this runs only right after the matrix is rebuilt for
        /// them.
        /// </summary>
        private void SetPoints(BlockMinimum[] blocks)
        {
            Matches = new List<PointMatchWithFitness>();
            var results = blocks.Where(x => x != null);
            foreach (var result in results)
            {
                Matches.Add(new PointMatchWithFitness(m_ReferenceControlPoints [result.ReferenceIndex], m_ComparisonControlPoints [result.ComparisonIndex], m_BestFits[result.ReferenceIndex, result.ComparisonIndex]));
            }
        }

        /// <summary>
        /// Records, for each reference index, the unmatched-distance count of its chosen pair, then
        /// reports whether any count is above zero; reference points with no block keep 0. Every
        /// block must be non-null.
        /// </summary>
        private bool CheckForUnmatchedDistances(BlockMinimum[]  blocks)
        {
            int[] refTarwithNoPlsDist = new int[m_ReferenceControlPoints .Count()];
            foreach (var block in blocks)
            {
                refTarwithNoPlsDist[block.ReferenceIndex] = m_NumberOfNullDistanceMatches[block.ReferenceIndex, block.ComparisonIndex];                
            }
            return refTarwithNoPlsDist.Any(x=> x > 0);
        }

        /// <summary>
        /// Removes the comparison point with the worst best fit. Returns false with a message if
        /// none is found or if the removal leaves fewer than MinimumControlPoints points; the
        /// removal stands either way.
        /// </summary>
        private bool RemoveComparisonPoint(out string errorMessage)
        {

            if (FindComparisonPointWithWorstBestMatch(out int index))
            {
                RemovePoint(index, m_ComparisonControlPoints );
                if (!CheckValidNumberOfPoints(m_ComparisonControlPoints ))
                {
                    errorMessage = "Too few control points in the comparison scan - cannot process.";
                    return false;
                }
            }
            else
            {
                errorMessage = "Could not find comparison point to remove";
                return false;
            }
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Reference-side mirror of RemoveComparisonPoint, with the same failure rules.
        /// </summary>
        private bool RemoveReferencePoint(out string errorMessage)
        {
            if (FindReferencePointWithWorstBestMatch(out int index))
            {
                RemovePoint(index, m_ReferenceControlPoints );
                if (!CheckValidNumberOfPoints(m_ReferenceControlPoints ))
                {
                    errorMessage = "Too few control points in the reference scan - cannot process.";
                    return false;
                }
            }
            else
            {
                errorMessage = "Could not find reference point to remove";
                return false;
            }
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Builds one PointDistances per point holding its distances to every other point, skipping
        /// itself, so n points give n sets of n−1 distances. Returns null on cancellation, and
        /// callers check the token before using the result.
        /// </summary>
        private List<PointDistances> DistancesBetweenPoints(IList<I3DCoordinate> points, CancellationToken cancellationToken)
        {
            int numberOfPoints = points.Count();
            List<PointDistances> result = new List<PointDistances>();
            for (int i = 0; i < numberOfPoints; i++)
            {
                PointDistances controlPointDistances = new PointDistances(points[i])
                {
                    MaxAcceptableMatchingDistance = MaxMatchingDistance,
                    MinimumNumberOfMatchingDistances = MinimumControlPoints - 1
                };

                for (int j = 0; j < numberOfPoints; j++)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return null;
                    }

                    if (i != j) controlPointDistances.AddDistanceTo(points[j]);
                }
                result.Add(controlPointDistances);
            }
            return result;
        }
    }
}
