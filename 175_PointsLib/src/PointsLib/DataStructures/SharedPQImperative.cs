/*
 * Exposes a priority queue kept by a mailbox agent of SharedPQImpMsg<a> messages. Push and End
 * post without waiting, while Pop and Length block until the agent replies.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;


namespace PointsLib.DataStructures
{
    [Serializable, CompilationMapping(SourceConstructFlags.ObjectType)]
    public class SharedPQImperative<a>
    {
        internal FSharpMailboxProcessor<SharedPQImpMsg<a>> processor;
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public void Push(a value, double priority)
        {
            this.processor.Post(SharedPQImpMsg<a>.NewPut(value, priority));
        }
        /// <summary>
        /// PostAndReply gives the factory a new reply channel and then waits with no timeout,
        /// because null means none.
        /// </summary>
        public FSharpOption<a> Pop()
        {
            return this.processor.PostAndReply<FSharpOption<a>>(Builders.PriorityQueueAgent.TryTakeMessageFactory<a>.Instance, null);
        }
        public int Length()
        {
            return this.processor.PostAndReply<int>(Builders.PriorityQueueAgent.AskLengthMessageFactory<a>.Instance, null);
        }
        public void End()
        {
            this.processor.Post(SharedPQImpMsg<a>.End);
        }
    }
}
