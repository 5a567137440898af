/*
 * Represents a temperature as one of three cases, Celsius, Kelvin or Fahrenheit, and each case
 * holds a single double reading in its own unit. Every constructor is internal, so callers build
 * values through the static New* or From* factories. The Is* properties and Tag tell the cases
 * apart, and Tag's order 0, 1, 2 also drives ordering between cases. InCelsius, InFahrenheit and
 * InKelvin convert by building a new value, and UnitSymbol, UnitName and UnitValue expose the case
 * through IDimensionalUnit. Equality, hashing and ordering go by case first and reading second.
 */
using System;
using Microsoft.FSharp.Core;

namespace PointsLib.Units
{
    /// <summary>
    /// Abstract base for the three nested case classes. It supports structural equality and
    /// comparison, and it can be viewed as an IDimensionalUnit.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    public abstract class Temperature : global::System.IEquatable<Temperature>  , global::System.Collections.IStructuralEquatable , global::System.IComparable<Temperature>  , global::System.IComparable  , global::System.Collections.IStructuralComparable   , IDimensionalUnit
    {
        /// <summary>
        /// Internal, so only this assembly can derive from the base. The nested Celsius, Kelvin and
        /// Fahrenheit classes are the subclasses shown here.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::PointsLib.Units.Temperature))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal Temperature()
        {
        }

        /// <summary>
        /// Case index 0. It wraps the reading as given, with no range check, so NaN, infinities and
        /// negative values are all accepted.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static global::PointsLib.Units.Temperature NewCelsius(double item)
        {
            return new Celsius(item);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsCelsius
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this is Celsius;
            }
        }

        /// <summary>
        /// Case index 1. No lower bound is enforced, so a reading below zero Kelvin is stored
        /// unchanged.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static global::PointsLib.Units.Temperature NewKelvin(double item)
        {
            return new Kelvin(item);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsKelvin
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this is Kelvin;
            }
        }

        /// <summary>
        /// Case index 2. The reading is stored unchanged, with no conversion and no validation.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        public static global::PointsLib.Units.Temperature NewFahrenheit(double item)
        {
            return new Fahrenheit(item);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsFahrenheit
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this is Fahrenheit;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Tag
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                // Celsius is the fall-through and gets 0. The same 0/1/2 mapping is repeated
                // inline in both CompareTo overloads and in Equals, and GetHashCode uses the same
                // values, so adding a case means updating every one of these.
                return this is Fahrenheit ? 2 : this is Kelvin ? 1 : 0;
            }
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            // Used by the DebuggerDisplay attributes. It formats through FSharp.Core's structured
            // printf %A with a precision flag, so debugger tooltips show the case and its reading.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Temperature, string>>(new PrintfFormat<FSharpFunc<Temperature, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            // Uses the same FSharp.Core %A structured formatting as the debugger view, but without
            // the precision setting.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Temperature, string>>(new PrintfFormat<FSharpFunc<Temperature, string>, Unit, string, string, Temperature>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by case tag before the reading. For example, Celsius 100 compares less than
        /// Kelvin 0 because 0 - 1 = -1, so values on different scales are never compared
        /// physically.
        /// </summary>
        public int CompareTo(Temperature obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // These are the same tag values the Tag property returns, recomputed inline
                    // for both operands.
                    int thisTag = this is Fahrenheit ? 2 : this is Kelvin ? 1 : 0;
                    int objTag = obj is Fahrenheit ? 2 : obj is Kelvin ? 1 : 0;
                    if (thisTag != objTag)
                    {
                        // The result is a tag difference, such as 2 - 0 = 2 for Fahrenheit against
                        // Celsius. Callers should test only its sign, not expect -1, 0 or 1.
                        return thisTag - objTag;
                    }
                    // Same-case readings are handed to Builders.TemperatureComparer, which decides
                    // their order.
                    return Builders.TemperatureComparer.CompareTemperatures(this, obj, null);
                }
                // A non-null instance always sorts after null.
                return 1;
            }
            else
            {
                if (obj != null)
                {
                    return -1;
                }
                return 0;
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException for a non-Temperature argument. A null argument
        /// passes through the cast as null and gets the result 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((PointsLib.Units.Temperature)obj);
        }

        /// <summary>
        /// Same case-then-reading rule as CompareTo(Temperature), but the supplied IComparer is
        /// passed on for the same-case step. The cast again throws for a non-Temperature argument.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            PointsLib.Units.Temperature temperature = (PointsLib.Units.Temperature)obj;
            if (this != null)
            {
                if (temperature != null)
                {
                    int thisTag = this is Fahrenheit ? 2 : this is Kelvin ? 1 : 0;
                    int objTag = temperature is Fahrenheit ? 2 : temperature is Kelvin ? 1 : 0;
                    if (thisTag != objTag)
                    {
                        return thisTag - objTag;
                    }
                    // Only the same-case step receives comp. Cross-case order is fixed by the tags
                    // and ignores the comparer.
                    return Builders.TemperatureComparer.CompareTemperaturesWithComparer(comp, this, temperature, null);
                }
                return 1;
            }
            else
            {
                if (temperature != null)
                {
                    return -1;
                }
                return 0;
            }
        }

        /// <summary>
        /// The hash mixes the reading's hash under comp with a term derived from the tag, so equal
        /// readings in different units usually hash apart. The same fixed constant is added in all
        /// three branches.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int tag;
                if (this is Kelvin)
                {
                    Kelvin kelvin = (Kelvin)this;
                    tag = 1;
                    // With tag 1, (1 << 6) + (1 >> 2) = 64 + 0 = 64. That 64 is added to the
                    // reading's hash before the constant.
                    return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, kelvin.item) + ((tag << 6) + (tag >> 2)));
                }
                if (this is Fahrenheit)
                {
                    Fahrenheit fahrenheit = (Fahrenheit)this;
                    tag = 2;
                    // With tag 2 the tag term is 128 + 0 = 128.
                    return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, fahrenheit.item) + ((tag << 6) + (tag >> 2)));
                }
                Celsius celsius = (Celsius)this;
                tag = 0;
                // With tag 0 the tag term is 0, so a Celsius hash is just the constant plus the
                // reading's hash.
                return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, celsius.item) + ((tag << 6) + (tag >> 2)));
            }
            return 0;
        }

        /// <summary>
        /// Sealed, and it hashes with FSharp.Core's generic equality comparer. It must stay
        /// consistent with the sealed Equals(object).
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Non-Temperature arguments and differing cases give false. Same-case readings are
        /// compared with ==, and comp is not consulted.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                Temperature temperature = obj as Temperature;
                if (temperature != null)
                {
                    int thisTag = this is Fahrenheit ? 2 : this is Kelvin ? 1 : 0;
                    int objTag = temperature is Fahrenheit ? 2 : temperature is Kelvin ? 1 : 0;
                    if (thisTag == objTag)
                    {
                        if (this is Kelvin)
                        {
                            Kelvin thisKelvin = (Kelvin)this;
                            Kelvin objKelvin = (Kelvin)temperature;
                            // Double == makes a NaN reading unequal to itself and treats 0.0 and
                            // -0.0 as equal. The same holds in the two branches below.
                            return thisKelvin.item == objKelvin.item;
                        }
                        if (this is Fahrenheit)
                        {
                            Fahrenheit thisFahrenheit = (Fahrenheit)this;
                            Fahrenheit objFahrenheit = (Fahrenheit)temperature;
                            return thisFahrenheit.item == objFahrenheit.item;
                        }
                        Celsius thisCelsius = (Celsius)this;
                        Celsius objCelsius = (Celsius)temperature;
                        return thisCelsius.item == objCelsius.item;
                    }
                    return false;
                }
                return false;
            }
            // This is reached only when this is null. It reports equal only when obj is also null.
            return !(obj != null);
        }

        /// <summary>
        /// Each access allocates a new Celsius value, even when the value is already Celsius.
        /// </summary>
        public global::PointsLib.Units.Temperature InCelsius
        {
            get
            {
                if (this is Kelvin)
                {
                    Kelvin kelvin = (Kelvin)this;
                    double reading = kelvin.item;
                    // Kelvin 300 becomes 300 - 273.15 = 26.85 Celsius.
                    return NewCelsius(reading - 273.15);
                }
                if (this is Fahrenheit)
                {
                    Fahrenheit fahrenheit = (Fahrenheit)this;
                    double reading = fahrenheit.item;
                    // Fahrenheit 212 becomes (212 - 32) / 1.8 = 100 Celsius. Double rounding can
                    // leave small errors in other inputs.
                    return NewCelsius((reading - 32.0) / 1.8);
                }
                Celsius celsius = (Celsius)this;
                // This copies the reading into a new instance rather than returning this, so the
                // result is never the same reference as the input.
                return NewCelsius(celsius.item);
            }
        }

        /// <summary>
        /// This mirrors InCelsius, with Fahrenheit as the target.
        /// </summary>
        public global::PointsLib.Units.Temperature InFahrenheit
        {
            get
            {
                double reading;
                if (this is Kelvin)
                {
                    Kelvin kelvin = (Kelvin)this;
                    reading = kelvin.item;
                    // Kelvin 273.15 becomes (273.15 - 273.15) * 1.8 + 32 = 32 Fahrenheit.
                    return NewFahrenheit((reading - 273.15) * 1.8 + 32.0);
                }
                if (this is Fahrenheit)
                {
                    Fahrenheit fahrenheit = (Fahrenheit)this;
                    return NewFahrenheit(fahrenheit.item);
                }
                Celsius celsius = (Celsius)this;
                reading = celsius.item;
                // Celsius 100 becomes 100 * 1.8 + 32 = 212 Fahrenheit.
                return NewFahrenheit(reading * 1.8 + 32.0);
            }
        }

        /// <summary>
        /// This mirrors the other conversions, with Kelvin as the target. A result below zero is
        /// not clamped.
        /// </summary>
        public global::PointsLib.Units.Temperature InKelvin
        {
            get
            {
                double reading;
                if (this is Kelvin)
                {
                    Kelvin kelvin = (Kelvin)this;
                    return NewKelvin(kelvin.item);
                }
                if (this is Fahrenheit)
                {
                    Fahrenheit fahrenheit = (Fahrenheit)this;
                    reading = fahrenheit.item;
                    // Fahrenheit 32 becomes (32 - 32) / 1.8 + 273.15 = 273.15 Kelvin.
                    return NewKelvin((reading - 32.0) / 1.8 + 273.15);
                }
                Celsius celsius = (Celsius)this;
                reading = celsius.item;
                // Celsius -273.15 becomes 0 Kelvin. Anything colder yields a negative Kelvin
                // reading.
                return NewKelvin(reading + 273.15);
            }
        }

        /// <summary>
        /// Kelvin carries no degree sign, while Fahrenheit and Celsius use the degree sign, U+00B0,
        /// before the letter. The explicit IDimensionalUnit.UnitSymbol repeats these strings, so
        /// keep the two in step.
        /// </summary>
        public string UnitSymbol
        {
            get
            {
                if (this is Kelvin)
                {
                    return "K";
                }
                if (this is Fahrenheit)
                {
                    return "\u00b0F";
                }
                return "\u00b0C";
            }
        }

        /// <summary>
        /// The explicit IDimensionalUnit.UnitName below repeats these names rather than calling
        /// this property, so edits must be made in both places.
        /// </summary>
        public string UnitName
        {
            get
            {
                if (this is Kelvin)
                {
                    return "Kelvin";
                }
                if (this is Fahrenheit)
                {
                    return "Fahrenheit";
                }
                return "Celsius";
            }
        }

        /// <summary>
        /// Returns the raw stored reading in the value's own unit, with no conversion. Use the In*
        /// properties first to get a reading on a chosen scale.
        /// </summary>
        public double UnitValue
        {
            get
            {
                if (this is Kelvin)
                {
                    return ((Kelvin)this).item;
                }
                if (this is Fahrenheit)
                {
                    return ((Fahrenheit)this).item;
                }
                return ((Celsius)this).item;
            }
        }

        /// <summary>
        /// This is an alias for NewKelvin. The From* factories and New* factories build identical
        /// values.
        /// </summary>
        public static global::PointsLib.Units.Temperature FromKelvin(double k)
        {
            return NewKelvin(k);
        }

        /// <summary>
        /// This is an alias for NewCelsius.
        /// </summary>
        public static global::PointsLib.Units.Temperature FromCelsius(double c)
        {
            return NewCelsius(c);
        }

        /// <summary>
        /// This is an alias for NewFahrenheit.
        /// </summary>
        public static global::PointsLib.Units.Temperature FromFahrenheit(double f)
        {
            return NewFahrenheit(f);
        }

        /// <summary>
        /// Interface view of the symbol. It duplicates the public UnitSymbol logic instead of
        /// delegating to it.
        /// </summary>
        string IDimensionalUnit.UnitSymbol
        {
            get
            {
                if (this is Kelvin)
                {
                    return "K";
                }
                if (this is Fahrenheit)
                {
                    return "\u00b0F";
                }
                return "\u00b0C";
            }
        }

        /// <summary>
        /// Interface view of the name. It also duplicates the public property's strings.
        /// </summary>
        string IDimensionalUnit.UnitName
        {
            get
            {
                if (this is Kelvin)
                {
                    return "Kelvin";
                }
                if (this is Fahrenheit)
                {
                    return "Fahrenheit";
                }
                return "Celsius";
            }
        }

        /// <summary>
        /// Unlike the two members above, this one delegates to the public UnitValue, so it cannot
        /// drift from it.
        /// </summary>
        double IDimensionalUnit.UnitValue
        {
            get
            {
                return UnitValue;
            }
        }

        /// <summary>
        /// A null argument gives false. Equality of two non-null values is decided by
        /// Builders.TemperatureComparer.TemperaturesEqual, not by the comparer-based Equals above.
        /// </summary>
        public bool Equals(Temperature obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return Builders.TemperatureComparer.TemperaturesEqual(this, obj, null);
                }
                return false;
            }
            return !(obj != null);
        }

        /// <summary>
        /// Sealed. Null or non-Temperature arguments give false, and everything else goes to the
        /// typed Equals.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            Temperature temperature = obj as Temperature;
            if (temperature != null)
            {
                return Equals(temperature);
            }
            return false;
        }

        /// <summary>
        /// The Celsius case. Its reading is fixed at construction, because item is readonly and the
        /// constructor is internal.
        /// </summary>
        [Serializable]
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::System.Diagnostics.DebuggerTypeProxy(typeof(CelsiusProxy))]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Celsius : Temperature
        {
            /// <summary>
            /// Holds the reading. It is internal so the base-class members can read it directly,
            /// and it is hidden from the debugger in favour of Item.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly double item;

            [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::PointsLib.Units.Temperature))]
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal Celsius(double item)
            {
                this.item = item;
            }

            /// <summary>
            /// Public read-only access to the reading, equal to UnitValue for this case.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public double Item
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return item;
                }
            }
        }

        /// <summary>
        /// The Kelvin case, with the same layout as Celsius. Its reading is not checked against
        /// absolute zero.
        /// </summary>
        [Serializable]
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::System.Diagnostics.DebuggerTypeProxy(typeof(KelvinProxy))]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Kelvin : Temperature
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly double item;

            [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::PointsLib.Units.Temperature))]
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal Kelvin(double item)
            {
                this.item = item;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public double Item
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return item;
                }
            }
        }

        /// <summary>
        /// The Fahrenheit case, with the same layout as Celsius.
        /// </summary>
        [Serializable]
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::System.Diagnostics.DebuggerTypeProxy(typeof(FahrenheitProxy))]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Fahrenheit : Temperature
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly double item;

            [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::PointsLib.Units.Temperature))]
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal Fahrenheit(double item)
            {
                this.item = item;
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public double Item
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return item;
                }
            }
        }

        /// <summary>
        /// Debugger type proxy for Celsius. It shows only Item when the value is expanded in a
        /// debugger.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        internal class CelsiusProxy
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal Celsius _obj;

            [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::PointsLib.Units.Temperature))]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public CelsiusProxy(Celsius obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public double Item
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    // Reads the wrapped case's internal field directly, so it returns the stored
                    // reading without conversion.
                    return _obj.item;
                }
            }
        }

        /// <summary>
        /// Debugger type proxy for Kelvin, matching CelsiusProxy.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        internal class KelvinProxy
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal Kelvin _obj;

            [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::PointsLib.Units.Temperature))]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public KelvinProxy(Kelvin obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public double Item
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return _obj.item;
                }
            }
        }

        /// <summary>
        /// Debugger type proxy for Fahrenheit, matching CelsiusProxy.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        internal class FahrenheitProxy
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal Fahrenheit _obj;

            [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::PointsLib.Units.Temperature))]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public FahrenheitProxy(Fahrenheit obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public double Item
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return _obj.item;
                }
            }
        }
    }
}
