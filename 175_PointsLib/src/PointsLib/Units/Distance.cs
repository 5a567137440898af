/*
 * Models a length as one of two cases, Metres or Millimetres, each holding a single double, and
 * lets callers build, inspect, convert and compare such values. The conversion properties build a
 * new value in the other unit by scaling by 1000. Equality and hashing use the case tag plus the
 * stored number, so 1 m and 1000 mm are not equal. Ordering is handed to DistanceComparer, and
 * ToString goes through F# printf with the "%+A" pattern.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using Builders;
using Microsoft.FSharp.Core;

namespace PointsLib.Units
{
    // IDimensionalUnit is the contract of PointsLib.Interfaces (017); its copy here is not built.
    [Serializable]
    public abstract class Distance : IEquatable<Distance>, IStructuralEquatable, IComparable<Distance>, IComparable, IStructuralComparable, IDimensionalUnit
    {
        /// <summary>
        /// Keeps the fields, nested types and properties of Distance from being removed by
        /// trimming, since reflection-based formatting and serialization reach them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Distance))]
        internal Distance()
        {
        }

        public static Distance NewMetres(double item)
        {
            return new Metres(item);
        }

        public bool IsMetres => this is Metres;

        public static Distance NewMillimetres(double item)
        {
            return new Millimetres(item);
        }

        public bool IsMillimetres => this is Millimetres;

        /// <summary>
        /// Millimetres gives 1 and every other case gives 0; equality and hashing check this first.
        /// </summary>
        public int Tag => this is Millimetres ? 1 : 0;

        public override string ToString()
        {
            var format = new PrintfFormat<FSharpFunc<Distance, string>, Unit, string, string, Distance>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Distance, string>>(format).Invoke(this);
        }

        public int CompareTo(Distance obj)
        {
            return DistanceComparer.CompareDistances(this, obj, null);
        }

        public int CompareTo(object obj)
        {
            // A non-Distance argument makes the cast throw InvalidCastException.
            return CompareTo((Distance)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            Distance other = (Distance)obj;
            return DistanceComparer.CompareDistancesWithComparer(comp, this, obj, other, null);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int tag = Tag;
            // Mixes the tag into the value hash: for Millimetres (tag 1) it adds (1 << 6) + (1 >>
            // 2) = 64, and for Metres it adds 0.
            return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, UnitValue) + ((tag << 6) + (tag >> 2)));
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            Distance other = obj as Distance;
            // Values in different units are never equal here, even when they describe the same
            // length.
            if (other == null || Tag != other.Tag)
            {
                return false;
            }
            return UnitValue == other.UnitValue;
        }

        public Distance InMetres
        {
            get
            {
                switch (this)
                {
                    case Millimetres mm:
                        // For example, 2500 mm becomes 2.5 m.
                        return NewMetres(mm.Item / 1000.0);
                    default:
                        // A Metres value comes back as a new Metres value with the same number.
                        return NewMetres(((Metres)this).Item);
                }
            }
        }

        public Distance InMillimetres
        {
            get
            {
                switch (this)
                {
                    case Millimetres mm:
                        return NewMillimetres(mm.Item);
                    default:
                        // For example, 2.5 m becomes 2500 mm.
                        return NewMillimetres(((Metres)this).Item * 1000.0);
                }
            }
        }

        public string UnitSymbol => this is Millimetres ? "mm" : "m";

        public string UnitName => this is Millimetres ? "Millimetres" : "Metre";

        public double UnitValue
        {
            get
            {
                switch (this)
                {
                    case Millimetres mm:
                        return mm.Item;
                    default:
                        // Returns the stored number in the value's own unit, without converting
                        // it.
                        return ((Metres)this).Item;
                }
            }
        }

        public static Distance FromMetres(double m)
        {
            return NewMetres(m);
        }

        public static Distance FromMillimetres(double mm)
        {
            return NewMillimetres(mm);
        }

        string IDimensionalUnit.UnitSymbol => this is Millimetres ? "mm" : "m";

        string IDimensionalUnit.UnitName => this is Millimetres ? "Millimetres" : "Metre";

        double IDimensionalUnit.UnitValue => UnitValue;

        public bool Equals(Distance obj)
        {
            if (obj is null || Tag != obj.Tag)
            {
                return false;
            }
            // double.Equals treats NaN as equal to NaN, while the == in Equals(object,
            // IEqualityComparer) does not.
            return UnitValue.Equals(obj.UnitValue);
        }

        public sealed override bool Equals(object obj)
        {
            Distance other = obj as Distance;
            if (other != null)
            {
                // A null argument or any non-Distance object returns false.
                return Equals(other);
            }
            return false;
        }

        [Serializable]
        public class Metres : Distance
        {
            /// <summary>
            /// Set only in the constructor, so each instance keeps the number it was built with.
            /// </summary>
            internal readonly double item;

            internal Metres(double item)
            {
                this.item = item;
            }

            public double Item => item;
        }

        [Serializable]
        public class Millimetres : Distance
        {
            internal readonly double item;

            internal Millimetres(double item)
            {
                this.item = item;
            }

            public double Item => item;
        }
    }
}
