/*
 * Holds displacement results for monitored points and derives displacement rates from a time
 * series of them. DisplacementStatistics is an immutable record of displacement vectors, projected
 * movement, tilt and match count. Its internal DataMember properties give the serialized field
 * names, and its public properties convert values, for example wrapping doubles as metres.
 * GetDisplacementRateStatistics sorts a date-keyed series, pairs neighbouring dates and turns each
 * pair into a DisplacementRateStatistics. The partial displaced point set exposes reference-point
 * lookups, but only while its container holds the displaced-point dictionary case; every other
 * case throws InvalidOperationException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MathsLib;
using PointsLib.Monitoring;
using PointsLib.Units;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;


namespace PointsLib.Monitoring
{
    /// <summary>
    /// All fields are set once by the internal constructor and never changed afterwards, which
    /// keeps the hash stable.
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class DisplacementStatistics : IStructuralEquatable, IEquatable <DisplacementStatistics>
    {
        internal MathsLib.Vector3d minimumDisplacementVector;
        internal MathsLib.Vector3d averageDisplacementVector;
        internal MathsLib.Vector3d maximumDisplacementVector;
        /// <summary>
        /// Held as a plain double; ProjectedMovement and the standard deviation getters interpret
        /// it as metres.
        /// </summary>
        internal double projectedMovementValue;
        internal double projectedStandardDevValue;
        internal Angle averageTiltAngle;
        /// <summary>
        /// Serves as the sample size n when ProjectedMovementStandardError is computed.
        /// </summary>
        internal int matchedCountValue;

        /// <summary>
        /// These getter-only properties exist so the data contract serializer writes each field
        /// under the quoted name, spaces included.
        /// </summary>
        [DataMember (Name = "Min Displacement")]
        internal MathsLib.Vector3d minimumDisplacement { get { return minimumDisplacementVector; } }
        [DataMember (Name = "Average Displacement")]
        internal MathsLib.Vector3d averageDisplacement { get { return averageDisplacementVector; } }
        [DataMember (Name = "Max Displacement")]
        internal MathsLib.Vector3d maximumDisplacement { get { return maximumDisplacementVector; } }
        [DataMember (Name = "Projected Movement")]
        internal double projectedMovement { get { return projectedMovementValue; } }
        [DataMember (Name = "Projected Movement StandardDev")]
        internal double projectedStandardDev { get { return projectedStandardDevValue; } }
        [DataMember (Name = "Average Tilt")]
        internal Angle averageTilt { get { return averageTiltAngle; } }
        [DataMember (Name = "Matched Count")]
        internal int matchedCount { get { return matchedCountValue; } }

        internal DisplacementStatistics(MathsLib.Vector3d minimumDisplacement, MathsLib.Vector3d averageDisplacement, MathsLib.Vector3d maximumDisplacement, double projectedMovement, double projectedStandardDev, Angle averageTilt, int matchedCount)
        {
            this.minimumDisplacementVector = minimumDisplacement;
            this.averageDisplacementVector = averageDisplacement;
            this.maximumDisplacementVector = maximumDisplacement;
            this.projectedMovementValue = projectedMovement;
            this.projectedStandardDevValue = projectedStandardDev;
            this.averageTiltAngle = averageTilt;
            this.matchedCountValue = matchedCount;
        }

        public override string ToString()
        {
            // Formats the record with the F# %+A structured printer, which lists every field.
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<DisplacementStatistics, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<DisplacementStatistics, string>, Microsoft.FSharp.Core.Unit, string, string, DisplacementStatistics>("%+A")).Invoke(this);
        }

        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            DisplacementStatistics _this = this;
            if (_this == null)
            {
                return 0;
            }
            else
            {
                // Fields are folded into the accumulator in reverse declaration order, starting
                // with matchedCount, using acc = fieldHash + (acc << 6) + (acc >> 2) - 1640531527.
                // For example, a matchedCount of 3 with acc at 0 gives 3 + 0 - 1640531527 =
                // -1640531524, and that value feeds the tilt step.
                int _acc = 0;
                _acc = ((_this.matchedCount + ((_acc << 6) + (_acc >> 2))) - 1640531527);
                _acc = ((_this.averageTilt.GetHashCode(comp) + ((_acc << 6) + (_acc >> 2))) - 1640531527);
                _acc = ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, _this.projectedStandardDev) + ((_acc << 6) + (_acc >> 2))) - 1640531527);
                _acc = ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, _this.projectedMovement) + ((_acc << 6) + (_acc >> 2))) - 1640531527);
                _acc = ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Vector3d>(comp, _this.maximumDisplacement) + ((_acc << 6) + (_acc >> 2))) - 1640531527);
                _acc = ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Vector3d>(comp, _this.averageDisplacement) + ((_acc << 6) + (_acc >> 2))) - 1640531527);
                _acc = ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Vector3d>(comp, _this.minimumDisplacement) + ((_acc << 6) + (_acc >> 2))) - 1640531527);
                return _acc;
            }
        }

        public override int GetHashCode()
        {
            return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Vectors and the tilt are compared through the supplied comparer, but the two doubles use
        /// ==. Under this overload a NaN projected value therefore never equals anything, itself
        /// included.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            DisplacementStatistics _this = this;
            if (_this == null)
            {
                return (obj == null);
            }
            else
            {
                DisplacementStatistics that = obj as DisplacementStatistics;
                if (that == null)
                {
                    return false;
                }
                else
                    return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Vector3d>(comp, _this.minimumDisplacement, that.minimumDisplacement)
                        && Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Vector3d>(comp, _this.averageDisplacement, that.averageDisplacement)
                        && Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Vector3d>(comp, _this.maximumDisplacement, that.maximumDisplacement)
                        && (_this.projectedMovement == that.projectedMovement)
                        && (_this.projectedStandardDev == that.projectedStandardDev)
                        && _this.averageTilt.Equals((object)that.averageTilt, comp)
                        && (_this.matchedCount == that.matchedCount);
            }

        }
        /// <summary>
        /// Statistics of monitored displacements
        /// </summary>
        public Vector3d MinimumDisplacement
        {
            get { return minimumDisplacement; }
        }
        public Vector3d AverageDisplacement
        {
            get { return averageDisplacement; }
        }
        public Vector3d MaximumDisplacement
        {
            get { return maximumDisplacement; }
        }

        public Distance ProjectedMovement
        {
            // Distance.NewMetres wraps the stored double without converting it.
            get { return Distance.NewMetres(projectedMovement); }
        }
        public Distance ProjectedMovementStandardDeviation
        {
            get { return Distance.NewMetres(projectedStandardDev); }
        }

        public Distance ProjectedMovementStandardError
        {
            get
            {
                // The standard error is the standard deviation divided by the square root of the
                // count: 0.004 with 4 matches gives 0.004 / 2 = 0.002 m. A count of 0 divides by
                // zero in double arithmetic, which yields infinity, or NaN if the deviation is
                // also 0, rather than throwing.
                double errorProj = this.projectedStandardDev / Math.Sqrt(this.matchedCount);
                return Distance.NewMetres(errorProj);
            }
        }

        public Angle AverageTilt { get { return averageTilt; } }

        public int MatchedCount { get { return matchedCount; } }

        public static IDictionary<DateTime, DisplacementRateStatistics> GetDisplacementRateStatistics(IDictionary<DateTime, DisplacementStatistics> statsTimeSeries)
        {
            // A null series goes to a helper together with the parameter name instead of being
            // processed.
            if (statsTimeSeries == null)
                return PointsLib.Utility.ReflectionUtils.raiseReflectiveArgumentNullException<IDictionary<DateTime, DisplacementRateStatistics>>(
                    Microsoft.FSharp.Quotations.FSharpExpr.Cast<IDictionary<DateTime, DisplacementStatistics>>(
                        Microsoft.FSharp.Quotations.FSharpExpr.ValueWithName<IDictionary<DateTime, DisplacementStatistics>>(statsTimeSeries, "statsTimeSeries")));
            // Entries become (time, statistics) tuples and are ordered by the helper's time
            // selector, so that the pairing below joins neighbouring dates.
            var sortedStatistics = Microsoft.FSharp.Collections.SeqModule.SortBy<Tuple<DateTime, DisplacementStatistics>, DateTime>(
                Builders.DisplacementStatisticsHelpers.TimeSelector.Instance,
                Microsoft.FSharp.Collections.SeqModule.Map<KeyValuePair<DateTime, DisplacementStatistics>, Tuple<DateTime, DisplacementStatistics>>(
                    Builders.DisplacementStatisticsHelpers.KeyValuePairToTuple.Instance, statsTimeSeries));
            // Pairwise yields each consecutive pair, so n dated entries produce n - 1 rates: three
            // dates give two rates, and zero or one date gives none.
            var displacements = Microsoft.FSharp.Collections.SeqModule.Map<Tuple<Tuple<DateTime, DisplacementStatistics>, Tuple<DateTime, DisplacementStatistics>>, Tuple<DateTime, DisplacementRateStatistics>>(
                Builders.DisplacementStatisticsHelpers.DisplacementRateCalculator.Instance,
                Microsoft.FSharp.Collections.SeqModule.Pairwise<Tuple<DateTime, DisplacementStatistics>>(sortedStatistics));
            // Map.ofSeq builds an immutable F# map, so the returned dictionary cannot be added to.
            // A repeated key keeps the last value.
            return Microsoft.FSharp.Collections.MapModule.OfSeq<DateTime, DisplacementRateStatistics>(displacements);

        }

        /// <summary>
        /// A null argument gives false. Otherwise the comparison is delegated to a helper called
        /// with a null comparer.
        /// </summary>
        public bool Equals(DisplacementStatistics obj)
        {
            DisplacementStatistics _this = this;
            if (_this == null)
            {
                return (obj == null);
            }
            else
            {
                if (obj == null)
                {
                    return false;
                }
                else
                    return Builders.DisplacementStatisticsHelpers.DisplacementStatisticsEquals(_this, obj, null);
            }
        }

        public sealed override bool Equals(object obj)
        {
            // Anything that is not a DisplacementStatistics, null included, compares unequal.
            var that = obj as DisplacementStatistics;
            if (that == null)
            {
                return false;
            }
            else
                return Equals(that);
        }
    }

    /// <summary>
    /// Wraps a single displacement rate. It supports equality, ordering and hashing on that value,
    /// plus getters that rescale it into per-day and inverse forms.
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class DisplacementRateStatistics : IStructuralEquatable, IEquatable<DisplacementRateStatistics>, IComparable<DisplacementRateStatistics>, IComparable, IStructuralComparable
    {
        internal double displacementRateValue;

        [DataMember (Name = "Displacement Rate")]
        internal double displacementRate { get { return displacementRateValue; } }

        internal DisplacementRateStatistics(double displacementRate)
        {
            this.displacementRateValue = displacementRate;
        }

        public int CompareTo(DisplacementRateStatistics obj)
        {
            DisplacementRateStatistics _this = this;
            if (_this == null)
            {
                // Null sorts before any instance: a non-null instance compared with null returns
                // 1.
                return ((((obj == null) ? 0 : (-1))));
            }
            else
            {
                if (obj == null)
                {
                    return 1;
                }
                else
                {
                    System.Collections.IComparer comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    // Rates are ordered with the F# generic comparer, which also gives NaN a
                    // defined place in the order.
                    return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, _this.displacementRate, obj.displacementRate);
                }
            }

        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException when obj is some other type.
            return CompareTo((DisplacementRateStatistics)obj);
        }

        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            var _obj = (DisplacementRateStatistics)obj;
            DisplacementRateStatistics _this = this;
            if (_this == null)
            {
                return ((((_obj == null) ? 0 : (-1))));
            }
            else
            {
                if (_obj == null)
                {
                    return 1;
                }
                else
                {
                    return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, _this.displacementRate, _obj.displacementRate);
                }
            }

        }

        public override string ToString()
        {
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<DisplacementRateStatistics, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<DisplacementRateStatistics, string>, Microsoft.FSharp.Core.Unit, string, string, DisplacementRateStatistics>("%+A")).Invoke(this);
        }

        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            DisplacementRateStatistics _this = this;
            if (_this == null)
            {
                return 0;
            }
            else
            {
                int _acc = 0;
                // With the accumulator at 0 this reduces to hash(rate) - 1640531527.
                return (_acc + (((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, _this.displacementRate) + ((_acc << 6) + (_acc >> 2))) - 1640531527)));
            }

        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            DisplacementRateStatistics _this = this;
            if (_this == null)
            {
                return (obj == null);
            }
            else
            {
                var that = obj as DisplacementRateStatistics;
                if (that == null)
                {
                    return false;
                }
                else
                    return (_this.displacementRate == that.displacementRate);
            }

        }

        public double DisplacementRate
        {
            get { return displacementRate; }
        }

        public double DisplacementRatePerDay
        {
            // Multiplying by 86400, the number of seconds in a day, turns a per-second rate into a
            // per-day rate: 1e-8 per second becomes 8.64e-4 per day.
            get { return displacementRate * 86400; }
        }

        public double InverseVelocity
        {
            // A zero rate gives positive or negative infinity here, not an exception.
            get { return 1 / displacementRate; }
        }

        public double InverseVelocityDaysPerMM
        {
            // If the rate is in metres, 1/1000 is one millimetre, so this is the number of days
            // needed to move 1 mm: 0.002 per day gives 0.001 / 0.002 = 0.5 days.
            get { return (1d / 1000d) / DisplacementRatePerDay; }
        }

        public bool Equals(DisplacementRateStatistics obj)
        {
            DisplacementRateStatistics _this = this;
            if (_this == null)
            {
                return (obj == null);
            }
            else
            {
                if (obj == null)
                {
                    return false;
                }
                else
                {
                    double x = _this.displacementRate;
                    double y = obj.displacementRate;
                    // The explicit NaN check makes two NaN rates equal, which == alone would not,
                    // keeping this consistent with a hash of NaN.
                    return (((x == y)) || ((double.IsNaN(x)) && (double.IsNaN(y))));
                }
            }

        }

        public sealed override bool Equals(object obj)
        {
            var that = obj as DisplacementRateStatistics;
            if (that == null)
            {
                return false;
            }
            else
                return Equals(that);
        }
    }
}

namespace PointsLib
{
    /// <summary>
    /// Set of points arising from imaging target points and monitoring them in displacement by inference to their reference positions
    /// </summary>
    /// <typeparam name="a">A displacement set entry that contains a monitoring reference and a target point</typeparam>
    [Serializable]
    partial class ContainerDisplacedPointSet3D<a> : ContainerPointSet3D<a>, IDisplacedPointSet<a> where a: IDisplacedPoint
    {
        /// <summary>
        /// List of reference points used in displacermstn measurement
        /// </summary>
        IEnumerable<IMonitorable> IDisplacedPointSet<a>.ReferencePoints
        {
            get
            {
                // The reference points are the keys of the displaced-point dictionary. Any other
                // container case has no such mapping, so the call throws.
                var set = base.pointContainer;
                if (set.IsDisplacedPointDictionary)
                {
                    var dictionary = ((PointContainerType<a>.DisplacedPointDictionary)set).item;
                    return dictionary.Keys;
                }
                else
                    throw new InvalidOperationException();
            }
        }
        /// <summary>
        /// Tests for presence of a reference point in the displaced set
        /// </summary>
        /// <param name="refP"></param>
        /// <returns></returns>
        bool IDisplacedPointSet<a>.ContainsReference(IMonitorable refP)
        {
            var set = pointContainer;
            if (set.IsDisplacedPointDictionary)
            {
                var dictionary = ((PointContainerType<a>.DisplacedPointDictionary)set);
                // Presence is tested against the dictionary keys, so a match depends on the key
                // equality of the IMonitorable passed in.
                return dictionary.item.ContainsKey(refP);
            }
            else
                throw new InvalidOperationException();
        }
        /// <summary>
        /// simple Lookup of the target point (measurement) matching a particular monitoring reference points
        /// </summary>
        /// <param name="refP"></param>
        /// <returns></returns>
        a IDisplacedPointSet<a>.Map(IMonitorable refP)
        {
            var set = pointContainer;
            if (set.IsDisplacedPointDictionary)
            {
                var dictionary = (PointContainerType<a>.DisplacedPointDictionary)set;
                // Returns the measured target point stored under the given monitoring reference.
                // ContainsReference can be used to test for it first.
                return dictionary.item[refP];
            }
            else
                throw new InvalidOperationException();
        }
    }
}
