/*
 * Combines FParsec parsers for calibration text and turns a parsed four-by-four matrix into a
 * MathsLib.RealMatrix. pipe6 runs six parsers in sequence. It pairs the first parser with a tuple5
 * of the other five through pipe2, and TupleInvoker then passes all six values to a curried
 * function. tuple6 gives pipe6 the shared TupleCurrier, whose five-argument call returns a
 * CurriedTupleBuilder that builds the six-tuple once it gets the last value. pCalibration and
 * pMatrix expose parsers defined in Builders.RieglCalibrationComparison, and ToRealMatrix converts
 * a successful pMatrix-shaped result.
 */
using System;
using System.IO;
using FParsec;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;


using static FParsec.CharParsers;
using static FParsec.Primitives;
using static FParsec.CharStream;

using UserState = Microsoft.FSharp.Core.Unit;
using Stream = System.IO.Stream;


namespace PointsLib.Calibration
    {
    public static class CameraCalibrationParsing
        {
        /// <summary>
        /// The function i is applied only after all six parsers have succeeded in order. If any of
        /// them fails, the reply is that failure. For example, parsers yielding 1, 2, 3, 4, 5 and 6
        /// give i 1 2 3 4 5 6.
        /// </summary>
        public static FSharpFunc<CharStream<b>,Reply<h>> pipe6<a, b, c, d, e, f, g, h>(FSharpFunc<CharStream<b>, Reply<a>> p1, FSharpFunc<CharStream<b>, Reply<c>> p2, FSharpFunc<CharStream<b>, Reply<d>> p3, FSharpFunc<CharStream<b>, Reply<e>> p4, FSharpFunc<CharStream<b>, Reply<f>> p5, FSharpFunc<CharStream<b>, Reply<g>> p6, FSharpFunc<a, FSharpFunc<c, FSharpFunc<d, FSharpFunc<e, FSharpFunc<f, FSharpFunc<g, h>>>>>> i)
            {
            return Primitives.pipe2<a, b, Tuple<c, d, e, f, g>, h>(p1, Primitives.tuple5<c, b, d, e, f, g>(p2, p3, p4, p5, p6), new TupleInvoker<a, c, d, e, f, g, h>(i));
            }
        public static FSharpFunc<CharStream<b>,Reply<Tuple<a, c, d, e, f, g>>> tuple6<a, b, c, d, e, f, g>(FSharpFunc<CharStream<b>, Reply<a>> p1, FSharpFunc<CharStream<b>, Reply<c>> p2, FSharpFunc<CharStream<b>, Reply<d>> p3, FSharpFunc<CharStream<b>, Reply<e>> p4, FSharpFunc<CharStream<b>, Reply<f>> p5, FSharpFunc<CharStream<b>, Reply<g>> p6)
            {
            // The single TupleCurrier instance has no fields, so every tuple6 parser with the same
            // type arguments can share it.
            return pipe6<a, b, c, d, e, f, g, Tuple<a, c, d, e, f, g>>(p1, p2, p3, p4, p5, p6, TupleCurrier<a, c, d, e, f, g>.Instance);
            }
        public static FSharpFunc<CharStream<UserState>,Reply<Tuple<Tuple<int, int>, Tuple<double, double>, Tuple<double, double>, Tuple<double, double>, Tuple<double, double, double, double>, Tuple<double, double>>>> pCalibration
            {
            get
                {
                // The result holds, in order, an int pair, three double pairs, a double quadruple
                // and a final double pair, as the property type states.
                return Builders.RieglCalibrationComparison.CalibrationParser;
                }
            }
        public static FSharpFunc<CharStream<UserState>,Reply<Tuple<Tuple<double, double, double, double>, Tuple<double, double, double, double>, Tuple<double, double, double, double>, Tuple<double, double, double, double>>>> pMatrix
            {
            get
                {
                // The result is four rows of four doubles, which is the exact shape ToRealMatrix
                // unpacks.
                return Builders.RieglCalibrationComparison.MatrixParser;
                }
            }
        internal static MathsLib.RealMatrix ToRealMatrix(FParsec.CharParsers.ParserResult<Tuple<Tuple<double, double, double, double>, Tuple<double, double, double, double>, Tuple<double, double, double, double>, Tuple<double, double, double, double>>, UserState> parseResult, UserState unitVar)
            {
            // The cast throws InvalidCastException if parseResult is a Failure, so callers must
            // pass only a successful result.
            var success = (FParsec.CharParsers.ParserResult<Tuple<Tuple<double, double, double, double>, Tuple<double, double, double, double>, Tuple<double, double, double, double>, Tuple<double, double, double, double>>, UserState>.Success)parseResult;
            // Item1 is the parsed value. The user state and end position that Success also carries
            // are ignored.
            var rows = success.Item1;
            // Rows keep their parse order, so the first parsed quadruple becomes row 0 and
            // rows.Item2.Item3 lands at [1,2]. CreateArray2D needs inner arrays of equal length,
            // and each one here has four.
            double[,] values = ExtraTopLevelOperators.CreateArray2D<double[], double>(
                FSharpList<double[]>.Cons(new double[] { rows.Item1.Item1, rows.Item1.Item2, rows.Item1.Item3, rows.Item1.Item4 },
                FSharpList<double[]>.Cons(new double[] { rows.Item2.Item1, rows.Item2.Item2, rows.Item2.Item3, rows.Item2.Item4 },
                FSharpList<double[]>.Cons(new double[] { rows.Item3.Item1, rows.Item3.Item2, rows.Item3.Item3, rows.Item3.Item4 },
                FSharpList<double[]>.Cons(new double[] { rows.Item4.Item1, rows.Item4.Item2, rows.Item4.Item3, rows.Item4.Item4 },
                FSharpList<double[]>.Empty)))));
            // The local array is not touched after this call.
            return new MathsLib.RealMatrix(ref values);
            }
        [Serializable]
        internal sealed class TupleInvoker<a, c, d, e, T4, g, h> : OptimizedClosures.FSharpFunc<a, Tuple<c, d, e, T4, g>, h>
            {
            /// <summary>
            /// The six-argument curried function given to pipe6, applied one value per parser.
            /// </summary>
            public FSharpFunc<a, FSharpFunc<c, FSharpFunc<d, FSharpFunc<e, FSharpFunc<T4, FSharpFunc<g, h>>>>>> curriedFunc;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal TupleInvoker(FSharpFunc<a, FSharpFunc<c, FSharpFunc<d, FSharpFunc<e, FSharpFunc<T4, FSharpFunc<g, h>>>>>> curriedFunc)
                {
                this.curriedFunc = curriedFunc;
                }
            public override h Invoke(a first, Tuple<c, d, e, T4, g> rest)
                {
                // InvokeFast applies the first five arguments in one call and returns a function
                // still waiting for the sixth, which Invoke(rest.Item5) supplies. With first x and
                // rest (b, c, d, e, f), the result is curriedFunc x b c d e f.
                return FSharpFunc<a, c>.InvokeFast<d, e, T4, FSharpFunc<g, h>>(curriedFunc, first, rest.Item1, rest.Item2, rest.Item3, rest.Item4).Invoke(rest.Item5);
                }
            }
        [Serializable]
        internal sealed class TupleCurrier<a, c, d, e, f, g> : OptimizedClosures.FSharpFunc<a, c, d, e, f, FSharpFunc<g, Tuple<a, c, d, e, f, g>>>
            {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal TupleCurrier()
                {
                }
            /// <summary>
            /// A static instance per set of type arguments, reused by every tuple6 call.
            /// </summary>
            internal static readonly TupleCurrier<a, c, d, e, f, g> Instance = new TupleCurrier<a, c, d, e, f, g>();
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public override FSharpFunc<g, Tuple<a, c, d, e, f, g>> Invoke(a first, c second, d third, e fourth, f fifth)
                {
                // Returns a partial application rather than a tuple, because TupleInvoker first
                // calls with five arguments and then with one.
                return new CurriedTupleBuilder<a, c, d, e, f, g>(this, first, second, third, fourth, fifth);
                }
            }
        [Serializable]
        internal sealed class CurriedTupleBuilder<T0, T1, T2, T3, f, g> : FSharpFunc<g, Tuple<T0, T1, T2, T3, f, g>>
            {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public TupleCurrier<T0, T1, T2, T3, f, g> owner;
            /// <summary>
            /// First through Fifth hold the five values captured by TupleCurrier.Invoke, in
            /// argument order.
            /// </summary>
            public T0 First;
            public T1 Second;
            public T2 Third;
            public T3 Fourth;
            public f Fifth;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal CurriedTupleBuilder(TupleCurrier<T0, T1, T2, T3, f, g> owner, T0 first, T1 second, T2 third, T3 fourth, f fifth)
                {
                this.owner = owner;
                this.First = first;
                this.Second = second;
                this.Third = third;
                this.Fourth = fourth;
                this.Fifth = fifth;
                }
            public override Tuple<T0, T1, T2, T3, f, g> Invoke(g last)
                {
                // The captured five come first and the argument comes last, so the elements follow
                // parser order p1 through p6.
                return new Tuple<T0, T1, T2, T3, f, g>(First, Second, Third, Fourth, Fifth, last);
                }
            }
        }
    }
