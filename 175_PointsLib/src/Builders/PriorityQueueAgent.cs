/*
 * Runs a mailbox-processor loop that serves a PriorityQ through three message kinds. Put adds an
 * element with a priority, TryTake replies with the front element after popping it, and AskLength
 * replies with the count. Each pass receives one message, handles it, and then starts the next
 * pass, so messages are handled one at a time in the order they are received. AgentBodyFunction
 * binds a queue to the loop for a given inbox, and the two factories turn reply channels into
 * TryTake and AskLength messages.
 */
using System;

using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using PointsLib.DataStructures;

namespace Builders
{
    internal static class PriorityQueueAgent
    {
        /// <summary>
        /// Delay holds back the receive until the returned async is started. Each handled message
        /// returns a fresh call of this method, which waits for the next message; the unit argument
        /// is ignored.
        /// </summary>
        internal static FSharpAsync<Unit> RunAgentLoop<a>(PriorityQ<a> PQ, FSharpMailboxProcessor<SharedPQImpMsg<a>> inbox, Unit unitVar0)
        {
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(FSharpFunc<Unit, FSharpAsync<Unit>>.FromConverter(unitVar =>
            {
                FSharpAsync<SharedPQImpMsg<a>> received = inbox.Receive(null);
                FSharpFunc<SharedPQImpMsg<a>,FSharpAsync<Unit>> handleMessage = FSharpFunc<SharedPQImpMsg<a>, FSharpAsync<Unit>>.FromConverter((msg) =>
                {
                    {
                        // A TryTake reads the front with Peek, pops it, and then replies, so the
                        // caller receives the element that was removed.
                        bool tryTake = msg is SharedPQImpMsg<a>.TryTake;
                        if (tryTake)
                        {
                            var takeMsg = msg as SharedPQImpMsg<a>.TryTake;

                            var replyChannel = takeMsg.item;
                            var front = PQ.Peek();
                            PQ.Pop();
                            replyChannel.Reply(front);
                            return RunAgentLoop(PQ, inbox, null);
                        }
                        else
                        {
                            bool put = msg is SharedPQImpMsg<a>.Put;
                            if (put)
                            {
                                var putMsg = msg as SharedPQImpMsg<a>.Put;

                                // Put carries the element in item1 and the priority in item2, and
                                // the queue stores them as an (element, priority) tuple.
                                var priority = putMsg.item2;
                                var element = putMsg.item1;
                                PQ.Add(new Tuple<a, double>(element, priority));
                                return RunAgentLoop(PQ, inbox, null);
                            }
                            else
                            {
                                bool askLength = msg is SharedPQImpMsg<a>.AskLength;
                                if (askLength)
                                {
                                    var askLengthMsg = msg as SharedPQImpMsg<a>.AskLength;

                                    var reply = askLengthMsg.item;
                                    // The count is read when this message is handled, so it
                                    // reflects every Put and TryTake received before it.
                                    reply.Reply(PQ.count());
                                    return RunAgentLoop(PQ, inbox, null);
                                }
                                else
                                {
                                    // Any other message kind returns an empty async instead of
                                    // another pass, which ends the loop and leaves later messages
                                    // unhandled.
                                    return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                                }
                            }
                        }
                    }
                });
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Bind(received, handleMessage);
            }));
        }

        [Serializable]
        internal sealed class AgentBodyFunction<a> : FSharpFunc<FSharpMailboxProcessor<SharedPQImpMsg<a>>, FSharpAsync<Unit>>
        {
            public PriorityQ<a> PQ;

            internal AgentBodyFunction(PriorityQ<a> PQ)
            {
                this.PQ = PQ;
            }

            /// <summary>
            /// Starts the loop on the given inbox with the queue captured at construction.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(FSharpMailboxProcessor<SharedPQImpMsg<a>> inbox)
            {
                return RunAgentLoop(PQ, inbox, null);
            }
        }

        [Serializable]
        internal sealed class TryTakeMessageFactory<a> : FSharpFunc<FSharpAsyncReplyChannel<FSharpOption<a>>, SharedPQImpMsg<a>>
        {
            internal static readonly TryTakeMessageFactory<a> Instance = new TryTakeMessageFactory<a>();

            internal TryTakeMessageFactory()
            {
            }

            /// <summary>
            /// Wraps the reply channel, whose reply type is an optional element, in a TryTake
            /// message.
            /// </summary>
            public override SharedPQImpMsg<a> Invoke(FSharpAsyncReplyChannel<FSharpOption<a>> reply)
            {
                return SharedPQImpMsg<a>.NewTryTake(reply);
            }
        }

        [Serializable]
        internal sealed class AskLengthMessageFactory<a> : FSharpFunc<FSharpAsyncReplyChannel<int>, SharedPQImpMsg<a>>
        {
            internal static readonly AskLengthMessageFactory<a> Instance = new AskLengthMessageFactory<a>();

            internal AskLengthMessageFactory()
            {
            }

            /// <summary>
            /// Wraps an integer reply channel in an AskLength message; the static Instance lets one
            /// object serve every request.
            /// </summary>
            public override SharedPQImpMsg<a> Invoke(FSharpAsyncReplyChannel<int> reply)
            {
                return SharedPQImpMsg<a>.NewAskLength(reply);
            }
        }
    }
}
