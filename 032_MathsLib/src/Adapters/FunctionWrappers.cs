/*
 * Wraps .NET delegates and identity mappings as F# function values, so code that expects an
 * FSharpFunc over double or float can be given a C# Func or a pass-through mapping. Each class
 * subclasses FSharpFunc and overrides Invoke. Invoke either forwards to a stored delegate or
 * returns its argument unchanged. The identity classes hold no state and expose a shared static
 * Instance, so callers need not allocate one per use.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;

namespace Adapters
{
    internal static class FunctionWrappers
    {
        [global::System.Serializable]
        internal sealed class DoubleFuncAdapter<T> : FSharpFunc<T, double>
        {
            /// <summary>
            /// Public and mutable, so it can be replaced after construction; nothing checks it for
            /// null, so a null delegate fails only when Invoke runs.
            /// </summary>
            public Func<T, double> medianFunc;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal DoubleFuncAdapter(Func<T, double> medianFunc)
            {
                this.medianFunc = medianFunc;
            }

            /// <summary>
            /// Passes the argument straight to the wrapped delegate, so any exception it throws
            /// reaches the F# caller unchanged.
            /// </summary>
            public override double Invoke(T arg)
            {
                return medianFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Returns its argument untouched, so Invoke(2.5) gives 2.5.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IdentityDouble: FSharpFunc<double, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IdentityDouble()
            {
            }
            public override double Invoke(double x) => x;

            internal static readonly IdentityDouble Instance = new IdentityDouble();
        }

        [global::System.Serializable]
        internal sealed class IdentityDoubleAlt: FSharpFunc<double, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IdentityDoubleAlt()
            {
            }
            public override double Invoke(double x) => x;

            internal static readonly IdentityDoubleAlt Instance = new IdentityDoubleAlt();
        }

        /// <summary>
        /// Uses the same forwarding scheme as DoubleFuncAdapter, for delegates that return
        /// single-precision results.
        /// </summary>
        [Serializable]
        internal sealed class FloatFuncAdapter<T> : FSharpFunc<T, float>
        {
            public Func<T, float> medianFunc;

            [DebuggerNonUserCode]
            internal FloatFuncAdapter(Func<T, float> medianFunc)
            {
                this.medianFunc = medianFunc;
            }

            public override float Invoke(T arg)
            {
                return medianFunc.Invoke(arg);
            }
        }

        [global::System.Serializable]
        internal sealed class IdentityFloat: FSharpFunc<float, float>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IdentityFloat()
            {
            }
            public override float Invoke(float x) => x;

            internal static readonly IdentityFloat Instance = new IdentityFloat();
        }

        [global::System.Serializable]
        internal sealed class IdentityFloatAlt: FSharpFunc<float, float>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IdentityFloatAlt()
            {
            }
            public override float Invoke(float x) => x;

            internal static readonly IdentityFloatAlt Instance = new IdentityFloatAlt();
        }
    }
}
