/*
 * Stores a pair of integer pixel coordinates, X as column and Y as row, and gives it value
 * equality, ordering and hashing through F# Core interfaces. Ordering is column first, then row.
 * Equality and hashing both use exactly the two coordinates, so equal values always hash alike.
 * Null sorts before any instance and never equals one.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
namespace PointsLib.Calibration {
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ValidPixelCoordinate : IEquatable<ValidPixelCoordinate>, IStructuralEquatable, IComparable<ValidPixelCoordinate>, IComparable, IStructuralComparable {
        /// <summary>
        /// Column backs X and Row backs Y. Only the constructor sets them in the shown code.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int Column;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int Row;
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public int X {
            [DebuggerNonUserCode]
            get {
                return Column;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public int Y {
            [DebuggerNonUserCode]
            get {
                return Row;
            }
        }

        /// <summary>
        /// Any int is accepted, including negative values, with no bounds check against an image
        /// size.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ValidPixelCoordinate))]
        public ValidPixelCoordinate(int x, int y) {
            Column = x;
            Row = y;
        }

        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ValidPixelCoordinate, string>, Unit, string, string, ValidPixelCoordinate>("%+A")).Invoke(this);
        }
        /// <summary>
        /// Compares Column first and Row only on a tie. So (1, 5) sorts before (2, 0) because 1
        /// &lt; 2, and (2, 0) before (2, 3) because 0 &lt; 3. A null argument yields 1.
        /// </summary>
        public int CompareTo(ValidPixelCoordinate obj) {
            if (this is ValidPixelCoordinate) {
                if (obj is ValidPixelCoordinate) {
                    int columnResult;
                    int thisValue = Column;
                    int objValue = obj.Column;
                    // Yields -1, 0 or 1 from two comparisons, avoiding the overflow that
                    // subtracting values such as int.MinValue and 1 would risk.
                    columnResult = ((thisValue > objValue) ? 1 : 0) - ((thisValue < objValue) ? 1 : 0);
                    if (columnResult < 0) {
                        return columnResult;
                    }
                    if (columnResult > 0) {
                        return columnResult;
                    }
                    thisValue = Row;
                    objValue = obj.Row;
                    return ((thisValue > objValue) ? 1 : 0) - ((thisValue < objValue) ? 1 : 0);
                }
                return 1;
            }
            if (obj is ValidPixelCoordinate) {
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// The cast throws InvalidCastException for another type. Null passes the cast and the
        /// typed overload returns 1.
        /// </summary>
        public int CompareTo(object obj) {
            return CompareTo((ValidPixelCoordinate)obj);
        }
        /// <summary>
        /// Casts before the type test, so a wrong type throws. Otherwise the result follows the
        /// same column-then-row rule as the typed CompareTo.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            ValidPixelCoordinate objPixel = (ValidPixelCoordinate)obj;
            if (this is ValidPixelCoordinate) {
                if (obj is ValidPixelCoordinate) {
                    int columnResult;
                    int thisValue = Column;
                    int objValue = objPixel.Column;
                    columnResult = ((thisValue > objValue) ? 1 : 0) - ((thisValue < objValue) ? 1 : 0);
                    if (columnResult < 0) {
                        return columnResult;
                    }
                    if (columnResult > 0) {
                        return columnResult;
                    }
                    thisValue = Row;
                    objValue = objPixel.Row;
                    return ((thisValue > objValue) ? 1 : 0) - ((thisValue < objValue) ? 1 : 0);
                }
                return 1;
            }
            if (obj is ValidPixelCoordinate) {
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Folds Row and then Column into the hash. Each step adds the value and the constant
        /// -1640531527 to the previous hash shifted left 6 plus the previous hash shifted right 2.
        /// From a start of 0 both shifts add nothing, so Row 3 gives -1640531524 before Column is
        /// mixed in. Swapping X and Y therefore usually changes the hash.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            if (this is ValidPixelCoordinate) {
                int hash = 0;
                hash = -1640531527 + (Row + ((hash << 6) + (hash >> 2)));
                return -1640531527 + (Column + ((hash << 6) + (hash >> 2)));
            }
            return 0;
        }
        public sealed override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// Equal exactly when Column and Row both match. Null or another type gives false.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) {
            if (this is ValidPixelCoordinate) {
                if (obj is ValidPixelCoordinate) {
                    ValidPixelCoordinate validPixelCoordinate = (ValidPixelCoordinate)obj;
                    return (Column == validPixelCoordinate.Column) ? (Row == validPixelCoordinate.Row) : false;
                }
                return false;
            }
            return !(obj is ValidPixelCoordinate);
        }
        public bool Equals(ValidPixelCoordinate obj) {
            if (this is ValidPixelCoordinate) {
                if (obj is ValidPixelCoordinate) {
                    return (Column == obj.Column) ? (Row == obj.Row) : false;
                }
                return false;
            }
            return !(obj is ValidPixelCoordinate);
        }
        /// <summary>
        /// Null or another type gives false before the typed comparison runs.
        /// </summary>
        public sealed override bool Equals(object obj) {
            if (obj is ValidPixelCoordinate) {
                return Equals((ValidPixelCoordinate)obj);
            }
            return false;
        }
    }
}
