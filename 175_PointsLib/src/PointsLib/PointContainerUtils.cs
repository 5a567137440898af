/*
 * Gives uniform access to three shapes of point container: a hash set, a dictionary of displaced
 * points keyed by monitorable, and an array. Each function tests for the hash-set and dictionary
 * cases and treats anything else as an array, so an unexpected case fails with an
 * InvalidCastException at the final cast.
 */
using System;
using System.Collections.Generic;

using Microsoft.FSharp.Collections;

namespace PointsLib
{

    internal static class PointContainerUtils
    {
        internal static IEnumerable<T> pointContainerAsSequence<T>(PointContainerType<T> container)
            where T : I3DCoordinate
        {
            if (container is PointContainerType<T>.PointHashSet)
            {
                PointContainerType<T>.PointHashSet hashSet = (PointContainerType<T>.PointHashSet)container;
                return hashSet.item;
            }

            if (container is PointContainerType<T>.DisplacedPointDictionary)
            {
                PointContainerType<T>.DisplacedPointDictionary displacedPoints = (PointContainerType<T>.DisplacedPointDictionary)container;
                IDictionary<Monitoring.IMonitorable, T> dictionary = displacedPoints.item;
                // Only the values are exposed, and the monitorable keys are dropped.
                return dictionary.Values;

            }

            PointContainerType<T>.PointArray pointArray = (PointContainerType<T>.PointArray)container;
            return pointArray.item;
        }

        /// <summary>
        /// Counts come from each collection's own Count or the array length, so nothing is
        /// enumerated.
        /// </summary>
        internal static int countPoints<T>(PointContainerType<T> container)
            where T : I3DCoordinate
        {
            if (container is PointContainerType<T>.PointHashSet)
            {
                PointContainerType<T>.PointHashSet hashSet = (PointContainerType<T>.PointHashSet)container;
                return hashSet.item.Count;
            }

            if (container is PointContainerType<T>.DisplacedPointDictionary)
            {
                PointContainerType<T>.DisplacedPointDictionary displacedPoints = (PointContainerType<T>.DisplacedPointDictionary)container;
                IDictionary<Monitoring.IMonitorable, T> dictionary = displacedPoints.item;
                return dictionary.Count;

            }

            PointContainerType<T>.PointArray pointArray = (PointContainerType<T>.PointArray)container;
            return ArrayModule.Length(pointArray.item);
        }


        /// <summary>
        /// Indexed access works only for the array case, and sets and dictionaries throw
        /// InvalidOperationException with no message.
        /// </summary>
        internal static T pointAtIndex<T>(int indx, PointContainerType<T> pct) 
            where T : I3DCoordinate
        {
            if (pct is PointContainerType<T>.PointArray)
            {
                PointContainerType<T>.PointArray pointArray = (PointContainerType<T>.PointArray)pct;
                // An index outside 0 to length-1 throws IndexOutOfRangeException.
                return pointArray.item[indx];
            }
            InvalidOperationException op = new InvalidOperationException();
            throw op;

        }
    }
}
