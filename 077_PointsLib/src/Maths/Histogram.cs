/*
 * Sorts a set of doubles into equal-width bins between the data minimum and maximum, keys each bin
 * by its centre, and derives normalised, cumulative and value-weighted views from those counts.
 * The constructor fills the counts once. Each derived dictionary is built on first read and cached
 * in its field. EmptyLargetsBin changes a count and then clears those caches through onChange.
 * OtsuThreshold combines the normalised and weighted views to pick the bin centre that best splits
 * the counts into two groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MathsLib;

namespace PointsLib.Maths
{
    public class Histogram
    {
        private double _maxData;
        private double _minData;
                private int _numBins;
        private double _binWidth;
        /// <summary>
        /// Holds only bins that received at least one value, in ascending key order; the four
        /// dictionaries below stay null until first read and are rebuilt from this one.
        /// </summary>
        private SortedDictionary<double, int> _frequencies;
        private SortedDictionary<double, double> _normailsed_frequencies;
        private SortedDictionary<double, int> _cumulative_frequencies;
        private SortedDictionary<double, double> _normalised_cumulative_frequencies;
        private SortedDictionary<double, double> _pdf;

        public double BinWidth
        {
            get { return _binWidth; }
        }

        public IDictionary<double, int> Frequencies
        {
            get
            {
                return _frequencies;
            }
        }

        public IDictionary<double, double> NormalisedFrequencies
        {
            get
            {
                if (_normailsed_frequencies == null)
                {
                    double sum_count = _frequencies.Sum(fq => fq.Value);
                    // Dividing each count by the total makes the values sum to 1, e.g. counts 1
                    // and 3 become 0.25 and 0.75.
                    _normailsed_frequencies = _frequencies.ToSortedDictionary(fq => fq.Key, fq => (double)fq.Value / sum_count);
                }
                return _normailsed_frequencies;
            }
        }

        public IDictionary<double, int> CumulativeFrequencies
        {
            // Running totals in key order, so the last entry equals the total count.
            get { return _cumulative_frequencies ?? (_cumulative_frequencies = cumulator().ToSortedDictionary(kvp => kvp.Key, kvp => kvp.Value)); }
        }

        public IDictionary<double, double> NormaliedCumulativeFrequencies
        {
            get
            {
                if (_normalised_cumulative_frequencies == null)
                {
                    double sum_count = this.Frequencies.Sum(fq => fq.Value);
                    // Divides each running total by the total count, so the last entry is 1.
                    _normalised_cumulative_frequencies = this.CumulativeFrequencies.ToSortedDictionary(cfq => cfq.Key, cfq => (double)cfq.Value / sum_count);
                }
                return _normalised_cumulative_frequencies;
            }
        }

        public IDictionary<double, double> PDF
        {
            get
            {
                if (_pdf == null)
                    _pdf = this.NormalisedFrequencies.ToSortedDictionary(fq => fq.Key, fq => fq.Key * fq.Value);
                return _pdf;
            }
        }

        public Histogram(IEnumerable<double> data, int newNumBins)
        {
            histogramInitialser(data, newNumBins);
        }

        /// <summary>
        /// Defaults to the square root of the count rounded up, e.g. 10 values give 4 bins.
        /// </summary>
        public Histogram(IEnumerable<double> data):this(data, (int)Math.Ceiling(Math.Sqrt(data.Count())))
        {
        }


        public void EmptyLargetsBin()
        {
            // Frequencies returns the same dictionary, so this zeroes the count in place and keeps
            // the key; onChange must follow or the cached views keep the old counts.
            this.Frequencies[this.Frequencies.MaxElement(fq => fq.Value).Key] = 0;
            onChange();
        }

        public double[] CenteredBins()
        {
            // Returns every bin centre, including empty bins that have no key in Frequencies.
            return Enumerable.Range(0, _numBins).Select(bi => _binWidth * bi + _minData + _binWidth / 2.0).ToArray();
        }


        public double[] NormalisedBins()
        {
            // For example, 4 bins give 0, 0.25, 0.5 and 0.75.
            return Enumerable.Range(0, _numBins).Select(bi => (double)bi / (double)_numBins).ToArray();
        }

        /// <summary>
        /// Compute the threshold value based off the differences in the frequencies
        /// </summary>
        /// <returns></returns>
        public double OtsuThreshold()
        {
             Dictionary<double, double> intraclassVariance = new Dictionary<double, double>();

            double mean = this.PDF.Sum(pd => pd.Value); 

            // Keys are only non-empty bins, and three are needed so that at least one interior
            // split candidate exists.
            if (Frequencies.Keys.Count < 3)
            {
                throw new InvalidOperationException("Must have atleast three bin to compute otsu");
            }

            foreach (double k in Frequencies.Keys)
            {
                // Skipping the outer centres leaves at least one bin on each side of the split.
                if (k != Frequencies.Keys.First() && k != Frequencies.Keys.Last())
                {
                    //Compute weights
                    double w1 = this.NormalisedFrequencies.Where(fq => fq.Key < k).Sum(fq => fq.Value);
                    double mean1 = this.PDF.Where(fq => fq.Key < k).Sum(fq => fq.Value) / w1;

                    double w2 = this.NormalisedFrequencies.Where(fq => fq.Key >= k).Sum(fq => fq.Value);
                    double mean2 = this.PDF.Where(fq => fq.Key >= k).Sum(fq => fq.Value) / w2;

                    // Scores the split at k by how far each side's mean lies from the overall
                    // mean, weighted by that side's share. Because the dictionary is keyed by the
                    // score, a later k with an equal score replaces an earlier one.
                    intraclassVariance[w1 * Math.Pow(mean1 - mean, 2.0) + w2 * Math.Pow(mean2 - mean, 2.0)] = k;
                }
            }

            return intraclassVariance.MaxElement(ic => ic.Key).Value;
        }

        public override string ToString()
        {
            return _frequencies.Select(fq => fq.Key.ToString() + ":\t" + fq.Value.ToString() + Environment.NewLine).Aggregate((st1, st2) => st1 + st2);
        }

        private IEnumerable<KeyValuePair<double, int>> cumulator()
        {
            int cumulative_sum = 0;

            foreach (KeyValuePair<double, int> kv in _frequencies)
            {
                cumulative_sum += kv.Value;
                yield return new KeyValuePair<double, int>(kv.Key, cumulative_sum);
            }
        }

        private void histogramInitialser(IEnumerable<double> data, int newNumBins)
        {
            this._maxData = data.Max();
            this._minData = data.Min();
            this._numBins = newNumBins;
            // For example, data from 0 to 10 with 5 bins gives a width of 2.
            this._binWidth = (this._maxData - this._minData) / this._numBins;

            // The bin index floor((v - min) / width) is clamped so that the maximum lands in the
            // last bin: with the width of 2 above, v = 10 gives index 5, which becomes 4, so the
            // key is 0 + 4.5 * 2 = 9.
            this._frequencies = data.GroupBy(val => Math.Min(Math.Floor((val - this._minData) / this._binWidth), this._numBins - 1)).ToSortedDictionary(g => this._minData + (g.Key + 0.5) * this._binWidth, g => g.Count());
        }


        /// <summary>
        /// Clearing every cached view makes the next read rebuild it from _frequencies.
        /// </summary>
        private void onChange()
        {
            this._normailsed_frequencies = null;
            this._cumulative_frequencies = null;
            this._normalised_cumulative_frequencies = null;
            this._pdf = null;
        }
    }
}
