/*
 * Adds LINQ-style extension methods over sequences: index lookup, picking the element with the
 * smallest or largest projected key, chunking, vector and scalar statistics, reshaping into a 2D
 * array, iteration helpers, building a sorted dictionary and random sampling. Each method rejects
 * a null source, and those that need data throw InvalidOperationException on an empty sequence.
 * Several methods read the source more than once, with an Any or Count check before the real pass,
 * so a lazily computed sequence is evaluated again on each pass. To2DArray fills its array through
 * IndexedIterate, and StandardDeviation builds on Variance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathsLib;
using PointsLib.Localisation;

#pragma warning disable CA2225 // Operator overloads have named alternates
#pragma warning disable CA1716 // Identifiers should not match keywords
namespace PointsLib
{
    public static class EnumberableExtensions
    {
        /// <summary>
        /// Scans from index 0 with the default equality comparer for T and returns the first
        /// matching position, or -1 when nothing matches; finding 7 in [5, 7, 7] gives 1.
        /// </summary>
        public static int IndexOf<T>( this IReadOnlyList<T> source, T elem )
        {
            if (source is null)
                throw new ArgumentNullException(nameof(source));

            foreach(int i in Enumerable.Range(0, source.Count))
            {
                if(EqualityComparer<T>.Default.Equals(elem, source[i]))
                {
                    return i;
                }
            }
            return -1;
        }
        
        /// <summary>
        /// Returns the element, not the key. Keys are compared with the given comparer, or the
        /// default comparer for TResult when none is passed. Only a strictly smaller key replaces
        /// the candidate, so ties keep the earliest element: keys 3, 1, 1 pick the second element.
        /// </summary>
        public static TSource MinElement<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector, IComparer<TResult> comparer = null)
        {
            comparer = comparer ?? Comparer<TResult>.Default;
            if (source is null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (!source.Any())
            {
                throw new InvalidOperationException("Sequence was empty");
            }


            TSource candidate = source.First();
            var min = selector(candidate);

            foreach (TSource item in source)
            {
                var cur = selector(item);
                if (comparer.Compare(cur, min) < 0)
                {
                    candidate = item;
                    min = cur;
                }
            }
            return candidate;
        }

        /// <summary>
        /// Works like MinElement with the comparison reversed; the earliest of several tied maxima
        /// wins.
        /// </summary>
        public static TSource MaxElement<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector, IComparer<TResult> comparer = null)
        {
            comparer = comparer ?? Comparer<TResult>.Default;
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (!source.Any())
            {
                throw new InvalidOperationException("Sequence was empty");
            }

            TSource candidate = source.First();
            var max = selector(candidate);

            foreach (TSource item in source)
            {
                var cur = selector(item);
                if (comparer.Compare(cur, max) > 0)
                {
                    candidate = item;
                    max = cur;
                }
            }

            return candidate;
        }

        /// <summary>
        /// Groups items by index divided by split_size; with size 3, indices 0 to 6 fall into
        /// groups 0, 0, 0, 1, 1, 1, 2, which gives chunks of 3, 3 and 1 items. The null check runs
        /// at call time, but the grouping is deferred until the result is enumerated, and a
        /// split_size of zero raises a division by zero at that point.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Split<T>( this IEnumerable<T> source, int split_size )
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            return from itm in source.Select((item,indx) => new {item,indx})
                   group itm by itm.indx/split_size into nen
                   select from itm in nen select itm.item ;
        }

        /// <summary>
        /// The mean of the vectors.
        /// </summary>
        public static Vector3d Average(this IEnumerable<Vector3d> source) => source.Average(vector => vector);

        /// <summary>
        /// Averages each axis separately, so the source is read four times and the selector runs
        /// three times per element; the mean of (0,0,0) and (2,4,6) is (1,2,3).
        /// </summary>
        public static Vector3d Average<TSource>( this IEnumerable<TSource> source, Func<TSource,Vector3d> selector)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (!source.Any())
            {
                throw new InvalidOperationException("Cannot compute mean for an empty set.");
            }

            double mean_x = source.Average(dt => selector(dt).X);
            double mean_y = source.Average(dt => selector(dt).Y);
            double mean_z = source.Average(dt => selector(dt).Z);

            return new Vector3d(mean_x, mean_y, mean_z);
        }

        /// <summary>
        /// Single dimensional array of values interpreted as x rows large
        /// </summary>
        public static TSource[,] To2DArray<TSource>( this IEnumerable<TSource> source, int cols )
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            int count = source.Count();
            // Integer division gives the row count, so 6 items over 3 columns make 2 rows. The
            // check below throws when items do not fill whole rows, for example 7 items over 3
            // columns. A cols of zero throws DivideByZeroException here.
            int rows = count/cols;

            if(count % cols != 0)
            {
                throw new InvalidOperationException();
            }

            TSource[,] distinct = new TSource[rows,cols];
            source.IndexedIterate((val,idx) =>
            {
                // Fills the array in row-major order: flat index 4 with 3 columns goes to row 1,
                // column 1.
                distinct[idx/cols,idx%cols] = val;
            });
            return distinct;
        }

        /// <summary>
        /// Computes population variance, dividing the sum of squared deviations by the count n
        /// rather than n - 1. Inputs with fewer than two values throw. Values 1, 2, 3 have mean 2,
        /// squared deviations 1, 0 and 1, and variance 2/3.
        /// </summary>
        public static double Variance<TSource>(this IEnumerable<TSource> source, Func<TSource, double> selector)
        {
            if (source is null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (!source.Any())
            {
                throw new InvalidOperationException("Cannot compute Varience for an empty set.");
            }

            if(source.Count() == 1)
            {
                throw new InvalidOperationException("Cannot compute Varience for a single value.");
            }

            double mean = source.Average(selector);
            double cnt = source.Count();
            double sum = source.Sum(it => ((selector(it) - mean) * (selector(it) - mean)));
            
            return sum/cnt;
        }

        /// <summary>
        /// Takes the square root of Variance, so the same empty and single-value exceptions apply;
        /// 1, 2, 3 gives about 0.816.
        /// </summary>
        public static double StandardDeviation<TSource>( this IEnumerable<TSource> source, Func<TSource, double> selector )
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            return Math.Sqrt(Variance( source, selector));
        }

        public static I2DPointSet<TSource> AsI2DPointSet<TSource>(this IEnumerable<TSource> source) where TSource : I2DCoordinate
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            return new PointSet2D<TSource>(source);
        }

        public static void Iterate<TSource>(this IEnumerable<TSource> source, Action<TSource> action)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            foreach (TSource value in source)
            {
                action(value);
            }
        }
        
        public static void IndexedIterate<TSource>( this IEnumerable<TSource> source, Action<TSource, int> action )
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            int index = 0;
            foreach (TSource value in source)
            {
                action(value, index++);
            }
        }

        /// <summary>
        /// Keys are ordered by the default comparer for TKey. SortedDictionary.Add throws
        /// ArgumentException when two items project to the same key.
        /// </summary>
        public static SortedDictionary<TKey,TValue> ToSortedDictionary<TSource, TKey, TValue>( this IEnumerable<TSource> source, Func<TSource,TKey> keyselector, Func<TSource,TValue> valueselector )
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if(keyselector == null)
            {
                throw new ArgumentNullException(nameof(keyselector));
            }

            if (valueselector == null)
            {
                throw new ArgumentNullException(nameof(valueselector));
            }

            SortedDictionary<TKey, TValue> dict = new SortedDictionary<TKey, TValue>();
            foreach(TSource item in source)
            {
                dict.Add(keyselector(item),valueselector(item));
            }

            return dict;
        }

        /// <summary>
        /// Gives every element a fresh Guid sort key and keeps the first sample_size items, so a
        /// size larger than the sequence returns all items in random order. The checks run at call
        /// time, but the ordering is deferred, so each enumeration of the result draws a new
        /// sample.
        /// </summary>
        public static IEnumerable<TSource> RandomSample<TSource>(this IEnumerable<TSource> source, int sample_size )
        {
            if (source is null)
                throw new ArgumentNullException(nameof(source));

            if (!source.Any())
                throw new InvalidOperationException(locals.SET_EMPTY);

            if (sample_size < 1)
                throw new InvalidOperationException(locals.VALUE_MUST_BE_GREATER_THAN_ZERO);

            return source.OrderBy(pt => Guid.NewGuid()).Take(sample_size);
        }
    }
}
#pragma warning restore CA1716
#pragma warning restore CA2225
