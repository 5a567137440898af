/*
 * Supplies the helpers behind the points module's logic. applyIf builds a closure that applies a
 * mapping only when a flag was true. The comparer classes order and test equality of Distance and
 * Temperature union values case by case, reading each case's item field without converting between
 * units. PointClosures holds small FSharpFunc classes for angle conversion, projecting 3D points
 * into a dictionary, swapping and selecting dictionary pairs, and wrapping point-constructor
 * delegates. Closures that hold no state expose a shared Instance; the others carry their captured
 * values in fields that must be set before Invoke.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace PointsLib
{
    using static ExtraTopLevelOperators;
    /// <summary>
    /// Marked as an F# module, so F# callers see applyIf as a module-level function.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class Logic
    {
        /// <summary>
        /// Returns a curried function taking a mapping f and a value v: when condition was true the
        /// result is f(v), otherwise v unchanged. Example: applyIf(true) with f = x*2 applied to 3
        /// gives 6; applyIf(false) gives 3.
        /// </summary>
        public static FSharpFunc<FSharpFunc<T, T>, FSharpFunc<T, T>> applyIf<T>(bool condition)
        {
            //return a function that takes a function and a value and applies the function if the condition is true
            //else returns the value unchanged
            var falseMapper = !condition;
            return new ApplyIfFunction<T>(falseMapper);
        }

        [Serializable]
        internal sealed class ApplyIfFunction<T> : OptimizedClosures.FSharpFunc<FSharpFunc<T, T>, T, T>
        {
            /// <summary>
            /// Holds the negation of applyIf's argument: true means skip the mapping.
            /// </summary>
            public bool condition;

            internal ApplyIfFunction(bool condition)
            {
                this.condition = condition;
            }

            /// <summary>
            /// F# can pass both arguments in one call here; the mapping, and any side effect it
            /// has, runs only when the stored field is false.
            /// </summary>
            public override T Invoke(FSharpFunc<T, T> falsefunc, T value)
            {
                return condition ? value : falsefunc.Invoke(value);
            }
        }

    }
}

namespace Builders
{
    using PointsLib;
    using Units = PointsLib.Units;

    //Distance
    internal static class DistanceComparer
    {

        //Distance
        internal static int CompareDistances(Units.Distance @this, Units.Distance obj, Unit unitvar)
        {
            // Case tags: Millimetres is 1 and anything else is 0, so a Metres value sorts before
            // any Millimetres value.
            int thisTag = @this is Units.Distance.Millimetres ? 1 : 0;
            int objTag = obj is Units.Distance.Millimetres ? 1 : 0;
            // A null obj ranks below any instance, giving 1.
            if (obj != null)
            {
                // Same case: compare the stored doubles directly.
                if (thisTag == objTag)
                {
                    if (@this is Units.Distance.Metres)
                    {
                        var thisMetres = (Units.Distance.Metres)@this;
                        var objMetres = (Units.Distance.Metres)obj;
                        var comp = LanguagePrimitives.GenericComparer;
                        double thisMetresItem = thisMetres.item;
                        double objMetresItem = objMetres.item;
                        // Plain double ordering; only when none of <, > or == holds, which happens
                        // when either side is NaN, does it defer to the F# generic comparer.
                        return thisMetresItem < objMetresItem ? -1 : (thisMetresItem > objMetresItem ? 1 : (thisMetresItem == objMetresItem ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisMetresItem, objMetresItem)));
                    }
                    // Any value that is not Metres is read as Millimetres here.
                    var thisMillimetres = (Units.Distance.Millimetres)@this;
                    var objMillimetres = (Units.Distance.Millimetres)obj;
                    var comparer = LanguagePrimitives.GenericComparer;
                    double thisMillimetresItem = thisMillimetres.item;
                    double objMillimetresItem = objMillimetres.item;
                    return thisMillimetresItem < objMillimetresItem ? -1 : (thisMillimetresItem > objMillimetresItem ? 1 : (thisMillimetresItem == objMillimetresItem ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, thisMillimetresItem, objMillimetresItem)));
                }
                // Different units are ordered by tag, not by magnitude: Metres 5.0 against
                // Millimetres 1.0 gives 0 - 1 = -1.
                return thisTag - objTag;
            }
            return 1;
        }
        /// <summary>
        /// Same ordering as CompareDistances, but obj is the untyped argument used only for the
        /// null test, objTemp supplies the tag and value, and the caller's comp handles the NaN
        /// fallback.
        /// </summary>
        internal static int CompareDistancesWithComparer(System.Collections.IComparer comp, Units.Distance @this, object obj, Units.Distance objTemp, Unit unitVar)
        {
            // The cast throws InvalidCastException if obj is a non-null object of another type; a
            // null obj passes and yields 1.
            if ((Units.Distance)obj != null)
            {
                // Tags as in CompareDistances: Millimetres 1, anything else 0.
                int thisTag = @this is Units.Distance.Millimetres ? 1 : 0;
                int objTag = objTemp is Units.Distance.Millimetres ? 1 : 0;
                if (thisTag == objTag)
                {
                    if (@this is Units.Distance.Metres)
                    {
                        var thisMetres = (Units.Distance.Metres)@this;
                        var objMetres = (Units.Distance.Metres)objTemp;
                        double thisMetresItem = thisMetres.item;
                        double objMetresItem = objMetres.item;
                        return thisMetresItem < objMetresItem ? -1 : (thisMetresItem > objMetresItem ? 1 : (thisMetresItem == objMetresItem ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisMetresItem, objMetresItem)));
                    }
                    var thisMillimetres = (Units.Distance.Millimetres)@this;
                    var objMillimetres = (Units.Distance.Millimetres)objTemp;
                    double thisMillimetresItem = thisMillimetres.item;
                    double objMillimetresItem = objMillimetres.item;
                    return thisMillimetresItem < objMillimetresItem ? -1 : (thisMillimetresItem > objMillimetresItem ? 1 : (thisMillimetresItem == objMillimetresItem ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisMillimetresItem, objMillimetresItem)));
                }
                // Metres still sorts before Millimetres, whatever numbers they hold.
                return thisTag - objTag;
            }
            return 1;
        }

    }
    //Temperature
    internal static class TemperatureComparer
    {

        //Temperature
        internal static int CompareTemperatures(Units.Temperature @this, Units.Temperature obj, Unit unitVar)
        {
            // No tag comparison is made: obj is cast to whichever case this is, so callers must
            // pass a non-null obj of the same case, or the cast or the item read throws.
            if (!(@this is Units.Temperature.Celsius))
            {
                // Kelvin is tested before Fahrenheit; a non-Celsius value that matches neither
                // falls through to the Celsius cast below.
                if (@this is Units.Temperature.Kelvin)
                {
                    var thisKelvin = (Units.Temperature.Kelvin)@this;
                    var objKelvin = (Units.Temperature.Kelvin)obj;
                    var comp = LanguagePrimitives.GenericComparer;
                    double thisKelvinItem = thisKelvin.item;
                    double objKelvinItem = objKelvin.item;
                    // NaN on either side falls through to the generic comparer.
                    return thisKelvinItem < objKelvinItem ? -1 : (thisKelvinItem > objKelvinItem ? 1 : (thisKelvinItem == objKelvinItem ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisKelvinItem, objKelvinItem)));
                }
                if (@this is Units.Temperature.Fahrenheit)
                {
                    var thisFahrenheit = (Units.Temperature.Fahrenheit)@this;
                    var objFahrenheit = (Units.Temperature.Fahrenheit)obj;
                    var comp = LanguagePrimitives.GenericComparer;
                    double thisFahrenheitItem = thisFahrenheit.item;
                    double objFahrenheitItem = objFahrenheit.item;
                    return thisFahrenheitItem < objFahrenheitItem ? -1 : (thisFahrenheitItem > objFahrenheitItem ? 1 : (thisFahrenheitItem == objFahrenheitItem ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisFahrenheitItem, objFahrenheitItem)));
                }
            }
            // Reached for Celsius values.
            var thisCelsius = (Units.Temperature.Celsius)@this;
            var objCelsius = (Units.Temperature.Celsius)obj;
            var comparer = LanguagePrimitives.GenericComparer;
            double thisCelsiusItem = thisCelsius.item;
            double objCelsiusItem = objCelsius.item;
            return thisCelsiusItem < objCelsiusItem ? -1 : (thisCelsiusItem > objCelsiusItem ? 1 : (thisCelsiusItem == objCelsiusItem ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, thisCelsiusItem, objCelsiusItem)));
        }//end method
        /// <summary>
        /// Same branching as CompareTemperatures, but the caller's comparer replaces the F# generic
        /// comparer for the NaN fallback; objTemp must share this's case.
        /// </summary>
        internal static int CompareTemperaturesWithComparer(System.Collections.IComparer comp, Units.Temperature @this, Units.Temperature objTemp, Unit unitVar)
        {
            if (!(@this is Units.Temperature.Celsius))
            {
                if (@this is Units.Temperature.Kelvin)
                {
                    var thisKelvin = (Units.Temperature.Kelvin)@this;
                    var objKelvin = (Units.Temperature.Kelvin)objTemp;
                    double thisKelvinItem = thisKelvin.item;
                    double objKelvinItem = objKelvin.item;
                    return thisKelvinItem < objKelvinItem ? -1 : (thisKelvinItem > objKelvinItem ? 1 : (thisKelvinItem == objKelvinItem ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisKelvinItem, objKelvinItem)));
                }
                if (@this is Units.Temperature.Fahrenheit)
                {
                    var thisFahrenheit = (Units.Temperature.Fahrenheit)@this;
                    var objFahrenheit = (Units.Temperature.Fahrenheit)objTemp;
                    double thisFahrenheitItem = thisFahrenheit.item;
                    double objFahrenheitItem = objFahrenheit.item;
                    return thisFahrenheitItem < objFahrenheitItem ? -1 : (thisFahrenheitItem > objFahrenheitItem ? 1 : (thisFahrenheitItem == objFahrenheitItem ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisFahrenheitItem, objFahrenheitItem)));
                }
            }
            var thisCelsius = (Units.Temperature.Celsius)@this;
            var objCelsius = (Units.Temperature.Celsius)objTemp;
            double thisCelsiusItem = thisCelsius.item;
            double objCelsiusItem = objCelsius.item;
            return thisCelsiusItem < objCelsiusItem ? -1 : (thisCelsiusItem > objCelsiusItem ? 1 : (thisCelsiusItem == objCelsiusItem ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisCelsiusItem, objCelsiusItem)));
        }//end method
        /// <summary>
        /// Two values are equal only when they are the same case and hold the same number; there is
        /// no conversion, so Celsius 0 and Kelvin 273.15 are unequal.
        /// </summary>
        internal static bool TemperaturesEqual(Units.Temperature @this, Units.Temperature obj, Unit unitVar)
        {
            // Tags: Fahrenheit 2, Kelvin 1, anything else 0; checking them first lets the casts
            // below rely on matching cases.
            var thisTag = @this is Units.Temperature.Fahrenheit ? 2 : (@this is Units.Temperature.Kelvin ? 1 : 0);
            var objTag = obj is Units.Temperature.Fahrenheit ? 2 : (obj is Units.Temperature.Kelvin ? 1 : 0);
            if (thisTag == objTag)
            {
                if (!(@this is Units.Temperature.Celsius))
                {
                    if (@this is Units.Temperature.Kelvin)
                    {
                        var thisKelvin = (Units.Temperature.Kelvin)@this;
                        var objKelvin = (Units.Temperature.Kelvin)obj;
                        double thisKelvinItem = thisKelvin.item;
                        double objKelvinItem = objKelvin.item;
                        if (thisKelvinItem == objKelvinItem)
                        {
                            return true;
                        }
                        // x != x is true only for NaN, so two NaN readings count as equal here
                        // even though NaN == NaN is false. Examples: NaN vs NaN gives true, NaN vs
                        // 1.0 gives false, 1.0 vs NaN gives false.
                        if (thisKelvinItem != thisKelvinItem)
                        {
                            return objKelvinItem != objKelvinItem;
                        }
                        return false;
                    }
                    if (@this is Units.Temperature.Fahrenheit)
                    {
                        var thisFahrenheit = (Units.Temperature.Fahrenheit)@this;
                        var objFahrenheit = (Units.Temperature.Fahrenheit)obj;
                        double thisFahrenheitItem = thisFahrenheit.item;
                        double objFahrenheitItem = objFahrenheit.item;
                        if (thisFahrenheitItem == objFahrenheitItem)
                        {
                            return true;
                        }
                        // Same NaN rule as the Kelvin branch.
                        if (thisFahrenheitItem != thisFahrenheitItem)
                        {
                            return objFahrenheitItem != objFahrenheitItem;
                        }
                        return false;
                    }
                }
                // Celsius, and any value not caught above, is read as Celsius.
                var thisCelsius = (Units.Temperature.Celsius)@this;
                var objCelsius = (Units.Temperature.Celsius)obj;
                double thisCelsiusItem = thisCelsius.item;
                double objCelsiusItem = objCelsius.item;
                if (thisCelsiusItem == objCelsiusItem)
                {
                    return true;
                }
                // Same NaN rule: NaN equals only NaN.
                if (thisCelsiusItem != thisCelsiusItem)
                {
                    return objCelsiusItem != objCelsiusItem;
                }
                return false;
            }
            // Different cases never compare equal.
            return false;
        }//end method

    }


    /// <summary>
    /// Function objects that F# code calls through FSharpFunc.Invoke; each one wraps a single small
    /// step over points or point dictionaries.
    /// </summary>
    internal static class PointClosures
    {

        /// <summary>
        /// Converts the point's Phi angle from its InPositiveRadians value to degrees: π/2 gives 90
        /// and 3π/2 gives 270.
        /// </summary>
        internal static double PhiInDegrees<TPoint>(TPoint pt)
            where TPoint : I2DCoordinate
        {
            var phi = pt.Phi;
            return phi.InPositiveRadians * 180.0 / Math.PI;
        }
        /// <summary>
        /// Same computation as PhiInDegrees.
        /// </summary>
        internal static double AngleInDegrees<TPoint>(TPoint pt)
            where TPoint : I2DCoordinate
        {
            var phi = pt.Phi;
            return phi.InPositiveRadians * 180.0 / Math.PI;
        }



        //Projection2D
        [Serializable]
        internal sealed class AddProjection<TPoint2D, TPoint3D> : FSharpFunc<TPoint3D, Unit>
            where TPoint2D : I2DCoordinate
            where TPoint3D : I3DCoordinate
        {
            /// <summary>
            /// Projection applied to each 3D point; this class takes no constructor arguments, so
            /// this field and projDict must both be assigned before Invoke runs.
            /// </summary>
            public Projection2D<TPoint2D, TPoint3D> projection;
            /// <summary>
            /// Receives one entry per 3D point, mapped to its projection; Dictionary.Add throws
            /// ArgumentException if the same 3D point is added twice.
            /// </summary>
            internal System.Collections.Generic.Dictionary<TPoint3D, TPoint2D> projDict;

            /// <summary>
            /// Meant to be called once per 3D point; returning null is how F# represents unit.
            /// </summary>
            public override Unit Invoke(TPoint3D pt)
            {
                projDict.Add(pt, projection.projectPoint(pt));
                return null;
            }
        }




        /// <summary>
        /// Turns a 3D-to-2D entry into a (2D, 3D) tuple, which is the input shape AddSafeTuple
        /// takes, so the two can be chained to invert a projection map.
        /// </summary>
        [Serializable]
        internal sealed class SwapKeyValue<TPoint2D, TPoint3D> : FSharpFunc<System.Collections.Generic.KeyValuePair<TPoint3D, TPoint2D>, Tuple<TPoint2D, TPoint3D>>
            where TPoint2D : I2DCoordinate
            where TPoint3D : I3DCoordinate
        {
            internal SwapKeyValue()
            {
            }

            public override Tuple<TPoint2D, TPoint3D> Invoke(System.Collections.Generic.KeyValuePair<TPoint3D, TPoint2D> kvp)
            {
                return new Tuple<TPoint2D, TPoint3D>(kvp.Value, kvp.Key);
            }

            /// <summary>
            /// The class holds no state, so this one shared object serves every call.
            /// </summary>
            internal static readonly SwapKeyValue<TPoint2D, TPoint3D> Instance = new SwapKeyValue<TPoint2D, TPoint3D>();
        }








        /// <summary>
        /// Writes each (2D, 3D) tuple into a 2D-keyed dictionary through
        /// DictionaryExtensions.AddSafe rather than Dictionary.Add, so that extension decides what
        /// happens when a 2D point repeats.
        /// </summary>
        [Serializable]
        internal sealed class AddSafeTuple<TPoint2D, TPoint3D> : FSharpFunc<Tuple<TPoint2D, TPoint3D>, Unit>
            where TPoint2D : I2DCoordinate
            where TPoint3D : I3DCoordinate
        {
            /// <summary>
            /// Target dictionary captured at construction; it is the caller's own object, so Invoke
            /// mutates the caller's map.
            /// </summary>
            public System.Collections.Generic.Dictionary<TPoint2D, TPoint3D> projDict;

            internal AddSafeTuple(System.Collections.Generic.Dictionary<TPoint2D, TPoint3D> projDict)
            {
                this.projDict = projDict;
            }

            public override Unit Invoke(Tuple<TPoint2D, TPoint3D> pair)
            {
                Utilities.Extensions.DictionaryExtensions.AddSafe(projDict, pair.Item1, pair.Item2);
                return null;
            }
        }




        /// <summary>
        /// Returns the projected 2D point from a 3D-to-2D entry. ValueSelector2 to ValueSelector8
        /// below have identical bodies, and each keeps its own shared Instance.
        /// </summary>
        [Serializable]
        internal sealed class ValueSelector1<TPoint2D, TPoint3D> : FSharpFunc<System.Collections.Generic.KeyValuePair<TPoint3D, TPoint2D>, TPoint2D>
            where TPoint2D : I2DCoordinate
            where TPoint3D : I3DCoordinate
        {
            internal ValueSelector1()
            {
            }

            public override TPoint2D Invoke(System.Collections.Generic.KeyValuePair<TPoint3D, TPoint2D> kvp)
            {
                return kvp.Value;
            }

            /// <summary>
            /// One shared object is enough because the selector holds no state.
            /// </summary>
            internal static readonly ValueSelector1<TPoint2D, TPoint3D> Instance = new ValueSelector1<TPoint2D, TPoint3D>();
        }




        /// <summary>
        /// Same behaviour as ValueSelector1.
        /// </summary>
        [Serializable]
        internal sealed class ValueSelector2<TPoint2D, TPoint3D> : FSharpFunc<System.Collections.Generic.KeyValuePair<TPoint3D, TPoint2D>, TPoint2D>
            where TPoint2D : I2DCoordinate
            where TPoint3D : I3DCoordinate
        {
            internal ValueSelector2()
            {
            }

            public override TPoint2D Invoke(System.Collections.Generic.KeyValuePair<TPoint3D, TPoint2D> kvp)
            {
                return kvp.Value;
            }

            internal static readonly ValueSelector2<TPoint2D, TPoint3D> Instance = new ValueSelector2<TPoint2D, TPoint3D>();
        }




        /// <summary>
        /// Same behaviour as ValueSelector1.
        /// </summary>
        [Serializable]
        internal sealed class ValueSelector3<TPoint2D, TPoint3D> : FSharpFunc<System.Collections.Generic.KeyValuePair<TPoint3D, TPoint2D>, TPoint2D>
            where TPoint2D : I2DCoordinate
            where TPoint3D : I3DCoordinate
        {
            internal ValueSelector3()
            {
            }

            public override TPoint2D Invoke(System.Collections.Generic.KeyValuePair<TPoint3D, TPoint2D> kvp)
            {
                return kvp.Value;
            }

            internal static readonly ValueSelector3<TPoint2D, TPoint3D> Instance = new ValueSelector3<TPoint2D, TPoint3D>();
        }




        /// <summary>
        /// Same behaviour as ValueSelector1.
        /// </summary>
        [Serializable]
        internal sealed class ValueSelector4<TPoint2D, TPoint3D> : FSharpFunc<System.Collections.Generic.KeyValuePair<TPoint3D, TPoint2D>, TPoint2D>
            where TPoint2D : I2DCoordinate
            where TPoint3D : I3DCoordinate
        {
            internal ValueSelector4()
            {
            }

            public override TPoint2D Invoke(System.Collections.Generic.KeyValuePair<TPoint3D, TPoint2D> kvp)
            {
                return kvp.Value;
            }

            internal static readonly ValueSelector4<TPoint2D, TPoint3D> Instance = new ValueSelector4<TPoint2D, TPoint3D>();
        }




        /// <summary>
        /// Same behaviour as ValueSelector1.
        /// </summary>
        [Serializable]
        internal sealed class ValueSelector5<TPoint2D, TPoint3D> : FSharpFunc<System.Collections.Generic.KeyValuePair<TPoint3D, TPoint2D>, TPoint2D>
            where TPoint2D : I2DCoordinate
            where TPoint3D : I3DCoordinate
        {
            internal ValueSelector5()
            {
            }

            public override TPoint2D Invoke(System.Collections.Generic.KeyValuePair<TPoint3D, TPoint2D> kvp)
            {
                return kvp.Value;
            }

            internal static readonly ValueSelector5<TPoint2D, TPoint3D> Instance = new ValueSelector5<TPoint2D, TPoint3D>();
        }




        /// <summary>
        /// Same behaviour as ValueSelector1.
        /// </summary>
        [Serializable]
        internal sealed class ValueSelector6<TPoint2D, TPoint3D> : FSharpFunc<System.Collections.Generic.KeyValuePair<TPoint3D, TPoint2D>, TPoint2D>
            where TPoint2D : I2DCoordinate
            where TPoint3D : I3DCoordinate
        {
            internal ValueSelector6()
            {
            }

            public override TPoint2D Invoke(System.Collections.Generic.KeyValuePair<TPoint3D, TPoint2D> kvp)
            {
                return kvp.Value;
            }

            internal static readonly ValueSelector6<TPoint2D, TPoint3D> Instance = new ValueSelector6<TPoint2D, TPoint3D>();
        }




        /// <summary>
        /// Same behaviour as ValueSelector1.
        /// </summary>
        [Serializable]
        internal sealed class ValueSelector7<TPoint2D, TPoint3D> : FSharpFunc<System.Collections.Generic.KeyValuePair<TPoint3D, TPoint2D>, TPoint2D>
            where TPoint2D : I2DCoordinate
            where TPoint3D : I3DCoordinate
        {
            internal ValueSelector7()
            {
            }

            public override TPoint2D Invoke(System.Collections.Generic.KeyValuePair<TPoint3D, TPoint2D> kvp)
            {
                return kvp.Value;
            }

            internal static readonly ValueSelector7<TPoint2D, TPoint3D> Instance = new ValueSelector7<TPoint2D, TPoint3D>();
        }




        /// <summary>
        /// Same behaviour as ValueSelector1.
        /// </summary>
        [Serializable]
        internal sealed class ValueSelector8<TPoint2D, TPoint3D> : FSharpFunc<System.Collections.Generic.KeyValuePair<TPoint3D, TPoint2D>, TPoint2D>
            where TPoint2D : I2DCoordinate
            where TPoint3D : I3DCoordinate
        {
            internal ValueSelector8()
            {
            }

            public override TPoint2D Invoke(System.Collections.Generic.KeyValuePair<TPoint3D, TPoint2D> kvp)
            {
                return kvp.Value;
            }

            internal static readonly ValueSelector8<TPoint2D, TPoint3D> Instance = new ValueSelector8<TPoint2D, TPoint3D>();
        }




        /// <summary>
        /// Returns the 2D key from a 2D-to-3D entry, the counterpart of the value selectors for the
        /// inverted map.
        /// </summary>
        [Serializable]
        internal sealed class KeySelector1<TPoint2D, TPoint3D> : FSharpFunc<System.Collections.Generic.KeyValuePair<TPoint2D, TPoint3D>, TPoint2D>
            where TPoint2D : I2DCoordinate
            where TPoint3D : I3DCoordinate
        {
            internal KeySelector1()
            {
            }

            public override TPoint2D Invoke(System.Collections.Generic.KeyValuePair<TPoint2D, TPoint3D> kvp)
            {
                return kvp.Key;
            }

            internal static readonly KeySelector1<TPoint2D, TPoint3D> Instance = new KeySelector1<TPoint2D, TPoint3D>();
        }




        /// <summary>
        /// Same behaviour as KeySelector1.
        /// </summary>
        [Serializable]
        internal sealed class KeySelector2<TPoint2D, TPoint3D> : FSharpFunc<System.Collections.Generic.KeyValuePair<TPoint2D, TPoint3D>, TPoint2D>
            where TPoint2D : I2DCoordinate
            where TPoint3D : I3DCoordinate
        {
            internal KeySelector2()
            {
            }

            public override TPoint2D Invoke(System.Collections.Generic.KeyValuePair<TPoint2D, TPoint3D> kvp)
            {
                return kvp.Key;
            }

            internal static readonly KeySelector2<TPoint2D, TPoint3D> Instance = new KeySelector2<TPoint2D, TPoint3D>();
        }







        /// <summary>
        /// Wraps a two-argument point-constructor delegate as a curried F# function; deriving from
        /// OptimizedClosures lets F# pass x and y in one Invoke instead of building an intermediate
        /// closure.
        /// </summary>
        [Serializable]
        internal sealed class PointFactory1<TPoint> : OptimizedClosures.FSharpFunc<double, double, TPoint> where TPoint : I2DCoordinate
        {
            /// <summary>
            /// Delegate supplied at construction; Invoke forwards x and y to it unchanged and in
            /// that order.
            /// </summary>
            public Func<double, double, TPoint> pointCreator;

            internal PointFactory1(Func<double, double, TPoint> pointCreator)
            {
                this.pointCreator = pointCreator;
            }

            public override TPoint Invoke(double x, double y)
            {
                return pointCreator(x, y);
            }
        }

        /// <summary>
        /// Same wrapper as PointFactory1.
        /// </summary>
        [Serializable]
        internal sealed class PointFactory2<TPoint> : OptimizedClosures.FSharpFunc<double, double, TPoint> where TPoint : I2DCoordinate
        {
            public Func<double, double, TPoint> pointCreator;

            internal PointFactory2(Func<double, double, TPoint> pointCreator)
            {
                this.pointCreator = pointCreator;
            }

            public override TPoint Invoke(double x, double y)
            {
                return pointCreator(x, y);
            }
        }

        /// <summary>
        /// Same wrapper as PointFactory1.
        /// </summary>
        [Serializable]
        internal sealed class PointFactory3<TPoint> : OptimizedClosures.FSharpFunc<double, double, TPoint> where TPoint : I2DCoordinate
        {
            public Func<double, double, TPoint> pointCreator;

            internal PointFactory3(Func<double, double, TPoint> pointCreator)
            {
                this.pointCreator = pointCreator;
            }

            public override TPoint Invoke(double x, double y)
            {
                return pointCreator(x, y);
            }
        }

        /// <summary>
        /// Same wrapper as PointFactory1.
        /// </summary>
        [Serializable]
        internal sealed class PointFactory4<TPoint> : OptimizedClosures.FSharpFunc<double, double, TPoint> where TPoint : I2DCoordinate
        {
            public Func<double, double, TPoint> pointCreator;

            internal PointFactory4(Func<double, double, TPoint> pointCreator)
            {
                this.pointCreator = pointCreator;
            }

            public override TPoint Invoke(double x, double y)
            {
                return pointCreator(x, y);
            }
        }

        /// <summary>
        /// Three-argument variant that forwards x, y and z to its delegate; the result is still
        /// constrained to I2DCoordinate.
        /// </summary>
        [Serializable]
        internal sealed class TriplePointFactory<TPoint> : OptimizedClosures.FSharpFunc<double, double, double, TPoint> where TPoint : I2DCoordinate
        {
            public Func<double, double, double, TPoint> pointCreator;

            internal TriplePointFactory(Func<double, double, double, TPoint> pointCreator)
            {
                this.pointCreator = pointCreator;
            }

            public override TPoint Invoke(double x, double y, double z)
            {
                return pointCreator(x, y, z);
            }
        }

        /// <summary>
        /// Same wrapper as PointFactory1.
        /// </summary>
        [Serializable]
        internal sealed class PointFactory5<TPoint> : OptimizedClosures.FSharpFunc<double, double, TPoint> where TPoint : I2DCoordinate
        {
            public Func<double, double, TPoint> pointCreator;

            internal PointFactory5(Func<double, double, TPoint> pointCreator)
            {
                this.pointCreator = pointCreator;
            }

            public override TPoint Invoke(double x, double y)
            {
                return pointCreator(x, y);
            }
        }

        /// <summary>
        /// Same wrapper as PointFactory1.
        /// </summary>
        [Serializable]
        internal sealed class PointFactory6<TPoint> : OptimizedClosures.FSharpFunc<double, double, TPoint> where TPoint : I2DCoordinate
        {
            public Func<double, double, TPoint> pointCreator;

            internal PointFactory6(Func<double, double, TPoint> pointCreator)
            {
                this.pointCreator = pointCreator;
            }

            public override TPoint Invoke(double x, double y)
            {
                return pointCreator(x, y);
            }
        }

        /// <summary>
        /// Same wrapper as PointFactory1.
        /// </summary>
        [Serializable]
        internal sealed class PointFactory7<TPoint> : OptimizedClosures.FSharpFunc<double, double, TPoint> where TPoint : I2DCoordinate
        {
            public Func<double, double, TPoint> pointCreator;

            internal PointFactory7(Func<double, double, TPoint> pointCreator)
            {
                this.pointCreator = pointCreator;
            }

            public override TPoint Invoke(double x, double y)
            {
                return pointCreator(x, y);
            }
        }

    }


}
