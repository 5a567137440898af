/*
 * Helpers for two-dimensional arrays built on F# core collections. Mapping goes through closure
 * objects that hold the function and source arrays and are handed to Array2DModule.InitializeBased
 * as the per-cell initializer. The sequences walk an array lazily in row-major or column-major
 * order. initParallelish computes every cell in parallel into a flat array, then copies it into
 * the 2D result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace MathsLib
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class Array2D
    {
        public static U[,] map2d<T, U>(FSharpFunc<int, FSharpFunc<int, FSharpFunc<T, U>>> func, T[,] array)
        {
            // The result is zero-based with the input's dimensions, and the closure is invoked
            // once per (row, column) pair.
            return Array2DModule.InitializeBased(0, 0, array.GetLength(0), array.GetLength(1), new MapClosure2d<T, U>(func, array));
        }

        public static V[,] map2<T, U, V>(FSharpFunc<T, FSharpFunc<U, V>> func, T[,] array1, U[,] array2)
        {
            // The result's shape comes from array1 alone; array2 is only read through the closure.
            return Array2DModule.InitializeBased(0, 0, array1.GetLength(0), array1.GetLength(1), new MapClosure2<T, U, V>(func, array1, array2));
        }

        public static IEnumerable<T> rowMajorSequence<T>(T[,] array)
        {
            // Using the lower and upper bounds instead of 0..Length-1 lets arrays with non-zero
            // lower bounds work; nothing is read until the sequence is enumerated.
            for (int i = array.GetLowerBound(0); i <= array.GetUpperBound(0); i++)
                for (int j = array.GetLowerBound(1); j <= array.GetUpperBound(1); j++)
                    yield return array[i, j];
        }

        public static IEnumerable<T> columnMajorSequence<T>(T[,] array)
        {
            // The outer loop runs over dimension 1, so every element of a column is yielded before
            // the next column.
            for (int i = array.GetLowerBound(1); i <= array.GetUpperBound(1); i++)
                for (int j = array.GetLowerBound(0); j <= array.GetUpperBound(0); j++)
                    yield return array[j, i];
        }

        public static T[,] initParallelish<T>(int width, int height, FSharpFunc<int, FSharpFunc<int, T>> func)
        {
            FSharpFunc<int, T> applyFunc = FSharpFunc<int, T>.FromConverter(n =>
            {
                var index = new Tuple<int, int>(n / height, n % height);
                return FSharpFunc<int, int>.InvokeFast(func, index.Item1, index.Item2);
            });
            // func runs on parallel workers, so it may be called concurrently; a zero width or
            // height gives an empty array and func is never called.
            var linearArray = ArrayModule.Parallel.Initialize(width * height, applyFunc);
            return Array2DModule.Initialize(width, height,
                FSharpFunc<int, FSharpFunc<int, T>>.FromConverter(row =>
                    FSharpFunc<int, T>.FromConverter(column => linearArray[row * height + column])));
        }

        [Serializable]
        internal sealed partial class MapClosure2d<T, U> : OptimizedClosures.FSharpFunc<int, int, U>
        {
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<T, U>>> func;
            public T[,] array;

            internal MapClosure2d(FSharpFunc<int, FSharpFunc<int, FSharpFunc<T, U>>> func, T[,] array)
            {
                this.func = func;
                this.array = array;
            }
        }

        [Serializable]
        internal sealed partial class MapClosure2<T, U, V> : OptimizedClosures.FSharpFunc<int, int, V>
        {
            public FSharpFunc<T, FSharpFunc<U, V>> func;
            public T[,] array1;
            public U[,] array2;

            internal MapClosure2(FSharpFunc<T, FSharpFunc<U, V>> func, T[,] array1, U[,] array2)
            {
                this.func = func;
                this.array1 = array1;
                this.array2 = array2;
            }
        }
    }
}
