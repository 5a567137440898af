using System.Collections.Generic;
using System.Runtime.Serialization;
using System;
using System.Linq;
using System.Collections;
using MathNet.Numerics.LinearAlgebra;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Adapters;

namespace MathsLib
{
    /// <summary>
    /// The n-dimensional vector, with an associated class of functions and operators.
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed partial class VectorNd
    {
        #region Fields, Properties & Operator overloads


        internal double[] components
        {
            get; set;
        }
        internal double[] Components => this.components;
        /// <summary>
        /// The components of the vector as an IEnumerable collection.
        /// </summary>
        public IEnumerable<double> Elements => ((IEnumerable<double>)this.Components);

        /// <summary>
        /// Returns the number of elements of the vector.
        /// </summary>
        public int Count => Components.Count<double>();

        /// <summary>
        /// Returns the dot product of this vector with another vector.
        /// </summary>
        /// <param name="vec"></param>
        /// <returns></returns>
        public double Dot(VectorNd vec)
        {
            // Map2 requires both arrays to have the same length and throws when they differ, so a
            // dot product of vectors of different lengths fails here instead of being truncated.
            double[] products = ArrayModule.Map2<double, double, double>(Closures.ProductOperator.SharedProduct, this.components, vec.components);

            if (products == null)
                throw new ArgumentNullException("array");


            // An empty vector gives a dot product of 0.0, since the loop never runs.
            double sum = 0.0;

            for (int i = 0; i < products.Length; ++i)
                sum = sum + products[i];

            return sum;
        }

        /// <summary>
        /// Returns the statically allocated squared magnitude of the vector.
        /// </summary>
        public double SqMagnitude => lazySqMagnitude.Value;

        /// <summary>
        /// Returns the statically allocated magnitude of the vector.
        /// </summary>
        public double Magnitude => Math.Sqrt(lazySqMagnitude.Value);

        /// <summary>
        /// Magnitude, SqMagnitude and Normalised all read this value, so it has to be assigned
        /// before any of them are used. Because it is cached, changing the components afterwards
        /// leaves the magnitude stale.
        /// </summary>
        internal System.Lazy<double> lazySqMagnitude
        {
            get; set;
        }

        /// <summary>
        /// Returns the normalised vector.
        /// </summary>
        public VectorNd Normalised
        {
            get
            {
                double[] components = this.Components;

                if (components == null)
                    throw new ArgumentNullException("array");


                double[] unitComponents = new double[components.Length];

                for (int i = 0; i < unitComponents.Length; ++i)
                    unitComponents[i] = components[i] / Math.Sqrt(this.lazySqMagnitude.Value);

                return new VectorNd(unitComponents);
            }
        }
        /// <summary>
        /// Indexes a particular component of the vector.
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public double this[int i]
        {
            get
            {
                return this.components[i];
            }
        }

        /// <summary>
        /// Returns the vector formed by the elementwise multiplication of the original vector with another vector.
        /// </summary>
        /// <param name="vec"></param>
        /// <returns></returns>
        public VectorNd ElementwiseMultiply(VectorNd vec) => new VectorNd(ArrayModule.Map2<double, double, double>(Closures.ProductOperatorCopy.SharedProductCopy, this.components, vec.components));

        /// <summary>
        /// Has structural equality.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj is VectorNd)
            {
                VectorNd vectorNd = (VectorNd)obj;

                // The arrays are compared element by element. Two vectors of different lengths are
                // unequal, and NaN components follow the comparer's own rules rather than the ==
                // operator.
                return StructuralComparisons.StructuralEqualityComparer.Equals(components, vectorNd.components);
            }

            return false;
        }

        /// <summary>
        /// Takes a hash code based on the underlying array of numbers.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash is folded over every component from a fixed seed, so vectors that are equal
            // element by element hash the same, which keeps it consistent with Equals.
            return SeqModule.Fold<double, int>(Closures.HashFolder<double>(), 104723, components);
        }

        /// <summary>
        /// Returns true if the vector is a valid six parameter transformation definition.
        /// </summary>
        public bool IsValidTransformationDefinition
        {
            get
            {
                // Only a vector of exactly six components can qualify.
                if (components.Length != 6)
                    return false;
                // The first three components must lie within the closed unit ball. For example,
                // (0.6, 0.8, 0, …) has a squared norm of 1.0 and passes, while (0.6, 0.8, 0.1, …)
                // gives 1.01 and fails.
                if (Math.Pow(this.components[0], 2) + Math.Pow(this.components[1], 2) + Math.Pow(this.components[2], 2) > 1)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Elementwise vector addition.
        /// </summary>
        /// <param name="vec1"></param>
        /// <param name="vec2"></param>
        /// <returns></returns>
        public static VectorNd operator +(VectorNd vec1, VectorNd vec2) => new VectorNd(ArrayModule.Map2<double, double, double>(Closures.AddOperator.SharedSum, vec1.components, vec2.components));

        /// <summary>
        /// Elementwise vector subtraction.
        /// </summary>
        /// <param name="vec1"></param>
        /// <param name="vec2"></param>
        /// <returns></returns>
        public static VectorNd operator -(VectorNd vec1, VectorNd vec2) => new VectorNd(ArrayModule.Map2<double, double, double>(Closures.SubtractOperator.SharedDifference, vec1.components, vec2.components));

        /// <summary>
        /// Elementwise vector negation.
        /// </summary>
        /// <param name="vec"></param>
        /// <returns></returns>
        public static VectorNd operator -(VectorNd vec)
        {
            double[] components = vec.components;

            if (components == null)
                throw new ArgumentNullException("array");

            double[] negated = new double[components.Length];

            for (int i = 0; i < negated.Length; ++i)
                negated[i] = -components[i];

            return new VectorNd(negated);
        }

        /// <summary>
        /// Scalar-vector right sided multiplication.
        /// </summary>
        /// <param name="vec"></param>
        /// <param name="scalar"></param>
        /// <returns></returns>
        public static VectorNd operator *(VectorNd vec, double scalar)
        {
            double[] components = vec.components;
            if (components == null)
                throw new ArgumentNullException("array");


            double[] scaled = new double[components.Length];
            for (int i = 0; i < scaled.Length; ++i)
                scaled[i] = components[i] * scalar;

            return new VectorNd(scaled);
        }

        /// <summary>
        /// Scalar-vector left sided multiplication.
        /// </summary>
        /// <param name="scalar"></param>
        /// <param name="vec"></param>
        /// <returns></returns>
        public static VectorNd operator *(double scalar, VectorNd vec) => vec * scalar; //commutative

        /// <summary>
        /// Multiplies a vector by a constant inverse double.
        /// </summary>
        /// <param name="vec"></param>
        /// <param name="flt"></param>
        /// <returns></returns>
        public static VectorNd operator /(VectorNd vec, double flt)
        {
            // Division is done as multiplication by the reciprocal. Dividing by 0.0 therefore
            // gives a scale of ±infinity (or NaN for 0 components) rather than throwing.
            double scale = 1.0 / flt;

            return vec * scale;
        }

        /// <summary>
        /// Multiplies a vector by a constant inverse integer.
        /// </summary>
        /// <param name="vec"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static VectorNd DivideByInt(VectorNd vec, int value)
        {
            // The integer is promoted to double before the reciprocal is taken, so a value of 0
            // gives infinity instead of a DivideByZeroException. For example, 4 gives a multiplier
            // of 0.25.
            double multiplier = 1.0 / value;

            return vec * multiplier;
        }

        /// <summary>
        /// Returns the dot product of two vectors.
        /// </summary>
        /// <param name="vec1"></param>
        /// <param name="vec2"></param>
        /// <returns></returns>
        public static double Dot(VectorNd vec1, VectorNd vec2) => vec1.Dot(vec2); //commutative
        #endregion

        #region Functions
        /// <summary>
        /// Creates a zero VectorNd of length (integer) n
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public static VectorNd CreateZeros(int n) => new VectorNd(ArrayModule.ZeroCreate<double>(n));
        #endregion
    }
}
