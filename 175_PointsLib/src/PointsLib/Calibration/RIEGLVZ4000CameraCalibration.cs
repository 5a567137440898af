/*
 * Holds fourteen camera calibration values: image size in pixels, horizontal and vertical scale
 * factors, phi and theta step resolutions, a distortion origin, four radial coefficients and two
 * tangential coefficients. The constructor sets them, and read-only properties expose them under
 * other names. The record supports equality, ordering and hashing through F# Core interfaces. Each
 * comparison checks a few fields inline, then hands the rest to RieglCalibrationComparison
 * helpers, passing null as the last argument.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Builders;
namespace PointsLib.Calibration {
    /// <summary>
    /// The record mapping attribute marks the class as a record for F# Core, which uses it when it
    /// reflects over the type, for example in %+A printing.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class RIEGLVZ4000CameraCalibration : IEquatable<RIEGLVZ4000CameraCalibration>, IStructuralEquatable, IComparable<RIEGLVZ4000CameraCalibration>, IComparable, IStructuralComparable {
        /// <summary>
        /// The backing fields are internal and hidden from the debugger, and in the shown code only
        /// the constructor assigns them. The properties read them under other names, for example
        /// ColumnCount backs PixelsX and RowCount backs PixelsY.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int ColumnCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int RowCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double HorizontalScale;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double VerticalScale;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double PhiStepResolution;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double ThetaStepResolution;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double DistortionOriginX;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double DistortionOriginY;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double RadialCoefficient1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double RadialCoefficient2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double RadialCoefficient3;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double RadialCoefficient4;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double TangentialCoefficient1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double TangentialCoefficient2;
        /// <summary>
        /// Each Field index gives the property's position in the record, running 0 to 13 in the
        /// same order as the constructor parameters. Keep the two in step when reordering, or F#
        /// Core reflection will read the record differently.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public int PixelsX {
            [DebuggerNonUserCode]
            get {
                return ColumnCount;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public int PixelsY {
            [DebuggerNonUserCode]
            get {
                return RowCount;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public double XScaleFactor {
            [DebuggerNonUserCode]
            get {
                return HorizontalScale;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public double YScaleFactor {
            [DebuggerNonUserCode]
            get {
                return VerticalScale;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public double PixelPhiResolution {
            [DebuggerNonUserCode]
            get {
                return PhiStepResolution;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public double PixelThetaResolution {
            [DebuggerNonUserCode]
            get {
                return ThetaStepResolution;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public double RadialDistortionCentreX {
            [DebuggerNonUserCode]
            get {
                return DistortionOriginX;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public double RadialDistortionCentreY {
            [DebuggerNonUserCode]
            get {
                return DistortionOriginY;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public double K10 {
            [DebuggerNonUserCode]
            get {
                return RadialCoefficient1;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public double K20 {
            [DebuggerNonUserCode]
            get {
                return RadialCoefficient2;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public double K30 {
            [DebuggerNonUserCode]
            get {
                return RadialCoefficient3;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public double K40 {
            [DebuggerNonUserCode]
            get {
                return RadialCoefficient4;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public double P10 {
            [DebuggerNonUserCode]
            get {
                return TangentialCoefficient1;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 13)]
        public double P20 {
            [DebuggerNonUserCode]
            get {
                return TangentialCoefficient2;
            }
        }

        /// <summary>
        /// DynamicDependency tells the IL trimmer to keep every public and non-public field and
        /// property of this type wherever the constructor is kept. Reflection-driven printing
        /// therefore still finds them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RIEGLVZ4000CameraCalibration))]
        public RIEGLVZ4000CameraCalibration(int pixelsX, int pixelsY, double xScaleFactor, double yScaleFactor, double pixelPhiResolution, double pixelThetaResolution, double radialDistortionCentreX, double radialDistortionCentreY, double k10, double k20, double k30, double k40, double p10, double p20) {
            // Each argument is stored as given with no range checks, so zero, negative or NaN
            // values are accepted.
            ColumnCount = pixelsX;
            RowCount = pixelsY;
            HorizontalScale = xScaleFactor;
            VerticalScale = yScaleFactor;
            PhiStepResolution = pixelPhiResolution;
            ThetaStepResolution = pixelThetaResolution;
            DistortionOriginX = radialDistortionCentreX;
            DistortionOriginY = radialDistortionCentreY;
            RadialCoefficient1 = k10;
            RadialCoefficient2 = k20;
            RadialCoefficient3 = k30;
            RadialCoefficient4 = k40;
            TangentialCoefficient1 = p10;
            TangentialCoefficient2 = p20;
        }

        /// <summary>
        /// %+A is F# Core structured formatting, which renders the record by reflection. A new
        /// format object is built on every call.
        /// </summary>
        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<RIEGLVZ4000CameraCalibration, string>, Unit, string, string, RIEGLVZ4000CameraCalibration>("%+A")).Invoke(this);
        }
        /// <summary>
        /// Orders by ColumnCount first and defers to CompareCalibrationFully only on a tie. A null
        /// obj fails the type test and yields 1, so any instance sorts after null.
        /// </summary>
        public int CompareTo(RIEGLVZ4000CameraCalibration obj) {
            if (this is RIEGLVZ4000CameraCalibration) {
                if (obj is RIEGLVZ4000CameraCalibration) {
                    int columnResult;
                    int thisColumnCount = ColumnCount;
                    int objColumnCount = obj.ColumnCount;
                    // Builds -1, 0 or 1 from two comparisons instead of subtracting, so extreme
                    // counts cannot overflow. For 4000 against 3000 it gives 1 - 0 = 1.
                    columnResult = ((thisColumnCount > objColumnCount) ? 1 : 0) - ((thisColumnCount < objColumnCount) ? 1 : 0);
                    if (columnResult < 0) {
                        return columnResult;
                    }
                    if (columnResult > 0) {
                        return columnResult;
                    }
                    return RieglCalibrationComparison.CompareCalibrationFully(this, obj, null);
                }
                return 1;
            }
            if (obj is RIEGLVZ4000CameraCalibration) {
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// The cast throws InvalidCastException for any other type. Null passes the cast, and the
        /// typed overload then returns 1.
        /// </summary>
        public int CompareTo(object obj) {
            return CompareTo((RIEGLVZ4000CameraCalibration)obj);
        }
        /// <summary>
        /// Same column-first order, but ties go to CompareCalibrationBy with the caller's comparer.
        /// The cast runs before the type test, so a wrong type throws instead of reaching the
        /// return of 1.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            RIEGLVZ4000CameraCalibration objCalibration = (RIEGLVZ4000CameraCalibration)obj;
            if (this is RIEGLVZ4000CameraCalibration) {
                if (obj is RIEGLVZ4000CameraCalibration) {
                    int columnResult;
                    int thisColumnCount = ColumnCount;
                    int objColumnCount = objCalibration.ColumnCount;
                    columnResult = ((thisColumnCount > objColumnCount) ? 1 : 0) - ((thisColumnCount < objColumnCount) ? 1 : 0);
                    if (columnResult < 0) {
                        return columnResult;
                    }
                    if (columnResult > 0) {
                        return columnResult;
                    }
                    return RieglCalibrationComparison.CompareCalibrationBy(comp, this, objCalibration, null);
                }
                return 1;
            }
            if (obj is RIEGLVZ4000CameraCalibration) {
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// The whole hash comes from GetCalibrationHashCode with the given comparer. GetHashCode()
        /// passes F# Core's GenericEqualityComparer, so both forms give the same result for the
        /// same instance.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            if (this is RIEGLVZ4000CameraCalibration) {
                return RieglCalibrationComparison.GetCalibrationHashCode(comp, this, null);
            }
            return 0;
        }
        public sealed override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// Checks ColumnCount, RowCount, both scales and PhiStepResolution inline, stopping at the
        /// first mismatch, and only then calls EqualsExactCalibration. A null or non-calibration
        /// argument gives false.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) {
            if (this is RIEGLVZ4000CameraCalibration) {
                if (obj is RIEGLVZ4000CameraCalibration) {
                    RIEGLVZ4000CameraCalibration rIEGLVZ4000CameraCalibration = (RIEGLVZ4000CameraCalibration)obj;
                    if (ColumnCount == rIEGLVZ4000CameraCalibration.ColumnCount) {
                        if (RowCount == rIEGLVZ4000CameraCalibration.RowCount) {
                            // Doubles are compared with ==, so a NaN in any of these fields makes
                            // an instance unequal even to itself on this path, and 0.0 equals
                            // -0.0.
                            if (HorizontalScale == rIEGLVZ4000CameraCalibration.HorizontalScale) {
                                if (VerticalScale == rIEGLVZ4000CameraCalibration.VerticalScale) {
                                    if (PhiStepResolution == rIEGLVZ4000CameraCalibration.PhiStepResolution) {
                                        return RieglCalibrationComparison.EqualsExactCalibration(this, rIEGLVZ4000CameraCalibration, null);
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return !(obj is RIEGLVZ4000CameraCalibration);
        }
        /// <summary>
        /// Typed equality tests only ColumnCount and RowCount inline and leaves every other field
        /// to EqualsDistortionTerms, which is a different helper from the structural Equals above.
        /// A null argument gives false.
        /// </summary>
        public bool Equals(RIEGLVZ4000CameraCalibration obj) {
            if (this is RIEGLVZ4000CameraCalibration) {
                if (obj is RIEGLVZ4000CameraCalibration) {
                    if (ColumnCount == obj.ColumnCount) {
                        if (RowCount == obj.RowCount) {
                            return RieglCalibrationComparison.EqualsDistortionTerms(this, obj, null);
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return !(obj is RIEGLVZ4000CameraCalibration);
        }
        /// <summary>
        /// Null or any other type gives false before the typed overload is reached.
        /// </summary>
        public sealed override bool Equals(object obj) {
            if (obj is RIEGLVZ4000CameraCalibration) {
                return Equals((RIEGLVZ4000CameraCalibration)obj);
            }
            return false;
        }
    }
}
