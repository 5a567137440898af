/*
 * Draws a random subset of a sequence by copying it into an array and handing that array to
 * Builders.SubsetSelector. Each overload returns the whole array unchanged when the requested size
 * is at least the element count. Otherwise the overloads differ only in their randomness: a new
 * System.Random, a caller's TRandom, or a TRandom with a caller's next function. The result array
 * is returned wrapped as a sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace PointsLib
{
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public class SampleExtensions
    {
        public static IEnumerable<T> Sample<T>(IEnumerable<T> sequence, int samplesize)
        {
            Random random = new Random();

            // Enumerates the input once into an array, so its length is known and the selector
            // gets indexed access.
            T[] array = Microsoft.FSharp.Collections.SeqModule.ToArray(sequence);

            T[] result;

            // With 5 elements and samplesize 5 or 8, all 5 come back in their original order. With
            // samplesize 2, the selector is called.
            if ((samplesize) >= (Microsoft.FSharp.Collections.ArrayModule.Length(array)))
            {
                result = array;
            }
            else
            {
                result = Builders.SubsetSelector.SelectSubset<T>(random, array, Array.Empty<T>(), samplesize);
            }

            var output = Microsoft.FSharp.Collections.ArrayModule.ToSeq(result);
            return output;
        }

        public  static IEnumerable<T> Sample<T, TRandom>(IEnumerable<T> sequence, int samplesize, TRandom ran)
        {

            T[] array = Microsoft.FSharp.Collections.SeqModule.ToArray(sequence);


            T[] result;

            if ((samplesize) >= (Microsoft.FSharp.Collections.ArrayModule.Length(array)))
            {
                result = array;
            }
            else
            {
                FSharpTypeFunc selector = new Builders.SubsetSelector.RandomSelectSpecializer<TRandom>(ran);

                // Specialize<T> yields a curried function of the source array, a second array and
                // the count. InvokeFast below supplies all three at once, with an empty array as
                // the second argument.
                var select = (FSharpFunc<T[], FSharpFunc<T[], FSharpFunc<int, T[]>>>)selector.Specialize<T>();

                result = FSharpFunc<T[], T[]>.InvokeFast(select, array, Array.Empty<T>(), samplesize);
            }

            var output = Microsoft.FSharp.Collections.ArrayModule.ToSeq(result);
            return output;
        }

        public static IEnumerable<T> SampleWithNext<T, TRandom>(FSharpFunc<TRandom, FSharpFunc<int, int>> next, IEnumerable<T> sequence, int samplesize, TRandom ran)
        {
            
            T[] array = Microsoft.FSharp.Collections.SeqModule.ToArray(sequence);


            T[] result;

            if ((samplesize) >= (Microsoft.FSharp.Collections.ArrayModule.Length(array)))
            {
                result = array;
            }
            else
            {
                // Follows the same path as the TRandom overload, but the specializer also receives
                // next, a curried function of the random source and an int.
                FSharpTypeFunc selector = new Builders.SubsetSelector.IndexedRandomSelectSpecializer<TRandom>(next, ran);

                var select = (FSharpFunc<T[], FSharpFunc<T[], FSharpFunc<int, T[]>>>)selector.Specialize<T>();

                result = FSharpFunc<T[], T[]>.InvokeFast(select, array, Array.Empty<T>(), samplesize);
            }

            var output = Microsoft.FSharp.Collections.ArrayModule.ToSeq(result);
            return output;
        }

    }
}
