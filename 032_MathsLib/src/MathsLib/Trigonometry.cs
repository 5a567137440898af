using System;
using Adapters;
using Microsoft.FSharp.Core;

namespace MathsLib

{
    /// <summary>
    /// Trigonometric functions for working on unit radius spheres and the Euclidean plane.
    /// </summary>
    public static class Trigonometry
    {
        /// <summary>
        /// Get the angle measure contained in an Angle data structure
        /// </summary>
        static internal double inradians(Angle theta)
        {
            Angle angle = theta;

            return angle.InRadians;
        }

        /// <summary>
        /// Cosine function on a unit radius rotating sphere.
        /// </summary>
        static public FSharpFunc<Angle, double> cosine
        {
            get
            {
                // The public getter and the value it returns are paired by these names only;
                // callers receive whatever function this property hands back.
                return RngAgentSupport.AngleCosine;
            }
        }

        /// <summary>
        /// Sine function on a unit radius rotating sphere.
        /// </summary>
        static public FSharpFunc<Angle, double> sine
        {
            get
            {
                return RngAgentSupport.AngleSine;
            }
        }

        /// <summary>
        /// Tangent function on a unit radius rotating sphere.
        /// </summary>
        static public FSharpFunc<Angle, double> tangent
        {
            get
            {
                return RngAgentSupport.AngleTangent;
            }
        }

        /// <summary>
        /// Arccosine or inverse cosine function on a unit radius rotating sphere.
        /// </summary>
        static public FSharpFunc<double, Angle> arccos
        {
            get
            {
                return RngAgentSupport.ArcCosine;
            }
        }

        /// <summary>
        /// Arcsine or inverse sine function on a unit radius rotating sphere.
        /// </summary>
        static public FSharpFunc<double, Angle> arcsin
        {
            get
            {
                return RngAgentSupport.ArcSine;
            }
        }

        /// <summary>
        /// Arctangent or inverse tangent function on a unit radius rotating sphere.
        /// </summary>
        static public FSharpFunc<double, Angle> arctan
        {
            get
            {
                return RngAgentSupport.ArcTangent;
            }
        }

        /// <summary>
        /// Each function is a stateless singleton, so a single shared Instance can be reused
        /// without allocation.
        /// </summary>
        internal sealed class CosineFunction : FSharpFunc<Angle, double>
        {
            internal static readonly CosineFunction Instance = new CosineFunction();

            public override double Invoke(Angle x)
            {
                // Math.Cos expects radians, so the Angle is always read through InRadians.
                return Math.Cos(x.InRadians);
            }
        }

        internal sealed class SineFunction : FSharpFunc<Angle, double>
        {
            internal static readonly SineFunction Instance = new SineFunction();

            public override double Invoke(Angle x)
            {
                return Math.Sin(x.InRadians);
            }
        }

        internal sealed class TangentFunction : FSharpFunc<Angle, double>
        {
            internal static readonly TangentFunction Instance = new TangentFunction();

            public override double Invoke(Angle x)
            {
                // Math.Tan grows without bound near odd multiples of pi/2 instead of throwing.
                return Math.Tan(x.InRadians);
            }
        }

        internal sealed class ArcCosineFunction : FSharpFunc<double, Angle>
        {
            internal static readonly ArcCosineFunction Instance = new ArcCosineFunction();

            public override Angle Invoke(double x)
            {
                // Math.Acos returns NaN for inputs outside [-1, 1], and that NaN is wrapped in the
                // Angle unchanged.
                return new Angle(Math.Acos(x));
            }
        }

        internal sealed class ArcSineFunction : FSharpFunc<double, Angle>
        {
            internal static readonly ArcSineFunction Instance = new ArcSineFunction();

            public override Angle Invoke(double x)
            {
                // Math.Asin likewise returns NaN outside [-1, 1].
                return new Angle(Math.Asin(x));
            }
        }

        internal sealed class ArcTangentFunction : FSharpFunc<double, Angle>
        {
            internal static readonly ArcTangentFunction Instance = new ArcTangentFunction();

            public override Angle Invoke(double x)
            {
                // Math.Atan accepts any double and returns a value in (-pi/2, pi/2).
                return new Angle(Math.Atan(x));
            }
        }
    }
}
