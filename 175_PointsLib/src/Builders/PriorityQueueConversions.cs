/*
 * Empties a PriorityQ into an F# list by peeking and popping until Peek returns null, consing each
 * item onto the front of outlist; the last item popped ends up at the head, and the queue is left
 * empty.
 */
using Microsoft.FSharp.Collections;

namespace Builders
{
    internal static class PriorityQueueConversions
    {

        //PriorityQ
        internal static FSharpList<T> DrainToList<T>(PointsLib.DataStructures.PriorityQ<T> @this, FSharpList<T> outlist)
        {
            while (true)
            {
                var temp = @this.Peek();
                if (temp == null)
                { // empty
                    return outlist;
                }
                var t = temp.Value;
                var outlist1 = FSharpList<T>.Cons(t, outlist);
                @this.Pop();

                outlist = outlist1;
            }
        }

    }

}
