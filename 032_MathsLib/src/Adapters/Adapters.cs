/*
 * Serves random numbers from one System.Random through an F# mailbox agent. The request builders
 * wrap a caller's reply channel into an RNGMessage case. The receive loop waits for one message,
 * and the handler answers it from the Random and then returns the next loop iteration, so the
 * Random is only used by one message at a time. Hash and equality helpers compare RNGMessage
 * values case by case. A static constructor seeds shared LockingRandom state and caches
 * trigonometry function objects, and a separate helper builds a rotation quaternion that takes one
 * vector's direction to another's.
 */
namespace Adapters {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Control;
    using Microsoft.FSharp.Core;
    using Microsoft.FSharp.Core.CompilerServices;
    using Operators = Microsoft.FSharp.Core.Operators;
    using MathsLib;
    using static MathsLib.Trigonometry;

    /// <summary>
    /// Has an explicit static constructor, so LockingRandom's shared state and the cached trig
    /// functions are set up before any static member here is first used, including the hash,
    /// equality and loop helpers.
    /// </summary>
    internal static class RngAgentSupport {
        /// <summary>
        /// Cached function objects assigned in the static constructor from each function's shared
        /// Instance, so callers reuse one object instead of allocating a new function value per
        /// use; hidden from debugger views.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Microsoft.FSharp.Core.FSharpFunc<MathsLib.Angle, double> AngleCosine;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Microsoft.FSharp.Core.FSharpFunc<MathsLib.Angle, double> AngleSine;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Microsoft.FSharp.Core.FSharpFunc<MathsLib.Angle, double> AngleTangent;
        
        /// <summary>
        /// The inverse group maps a double back to an Angle, the reverse direction of the three
        /// fields above.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Microsoft.FSharp.Core.FSharpFunc<double, MathsLib.Angle> ArcCosine;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Microsoft.FSharp.Core.FSharpFunc<double, MathsLib.Angle> ArcSine;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Microsoft.FSharp.Core.FSharpFunc<double, MathsLib.Angle> ArcTangent;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static int InitState = 0;
        
        /// <summary>
        /// Seeds the hash with the case number, so two cases holding equal field values still start
        /// from different seeds. Each field is then folded in, last field first, as hash =
        /// -1640531527 + (fieldHash + ((hash &lt;&lt; 6) + (hash &gt;&gt; 2))). Example for
        /// NextLessThan: the seed 1 gives (1 &lt;&lt; 6) + (1 &gt;&gt; 2) = 64, so after the reply
        /// channel with hash h the value is -1640531527 + h + 64, and then max is added to that
        /// value's own shift mix.
        /// </summary>
        internal static int HashRngMessage(System.Collections.IEqualityComparer comp, MathsLib.RNGMessage @this, Microsoft.FSharp.Core.Unit unitVar) {
            int hash = 0;
            // Handles tag 0 and any tag not listed below by treating the value as Next.
            switch (@this.Tag) {
            default: {
                MathsLib.RNGMessage.Next next = (MathsLib.RNGMessage.Next)@this;
                hash = 0;
                // In the default unchecked context, the additions and shifts wrap on overflow
                // instead of throwing.
                hash = (-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Control.FSharpAsyncReplyChannel<int>>(comp, next.item) + ((hash << 6) + (hash >> 2))));
                return hash;
            }
            case 1: {
                MathsLib.RNGMessage.NextLessThan lessThan = (MathsLib.RNGMessage.NextLessThan)@this;
                hash = 1;
                hash = (-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Control.FSharpAsyncReplyChannel<int>>(comp, lessThan.item2) + ((hash << 6) + (hash >> 2))));
                // An int field contributes its own value directly, with no call to the generic
                // hasher.
                hash = (-1640531527 + (lessThan.item1 + ((hash << 6) + (hash >> 2))));
                return hash;
            }
            case 2: {
                MathsLib.RNGMessage.NextBetween between = (MathsLib.RNGMessage.NextBetween)@this;
                hash = 2;
                // For NextBetween the three fields are folded reply first, then max, then min, in
                // reverse of their declared order.
                hash = (-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Control.FSharpAsyncReplyChannel<int>>(comp, between.item3) + ((hash << 6) + (hash >> 2))));
                hash = (-1640531527 + (between.item2 + ((hash << 6) + (hash >> 2))));
                hash = (-1640531527 + (between.item1 + ((hash << 6) + (hash >> 2))));
                return hash;
            }
            case 3: {
                MathsLib.RNGMessage.NextDouble nextDouble = (MathsLib.RNGMessage.NextDouble)@this;
                hash = 3;
                hash = (-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Control.FSharpAsyncReplyChannel<double>>(comp, nextDouble.item) + ((hash << 6) + (hash >> 2))));
                return hash;
            }
            case 4: {
                MathsLib.RNGMessage.NextBytes nextBytes = (MathsLib.RNGMessage.NextBytes)@this;
                hash = 4;
                // The buffer goes through the same generic hashing call as the reply channels,
                // using the supplied comparer.
                hash = (-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, nextBytes.item) + ((hash << 6) + (hash >> 2))));
                return hash;
            }
            }
        }
        
        internal static bool EqualRngMessages(MathsLib.RNGMessage @this, MathsLib.RNGMessage that, System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar) {
            switch (@this.Tag) {
            default: {
                MathsLib.RNGMessage.Next left = (MathsLib.RNGMessage.Next)@this;
                MathsLib.RNGMessage.Next right = (MathsLib.RNGMessage.Next)that;
                return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Control.FSharpAsyncReplyChannel<int>>(comp, left.item, right.item);
            }
            case 1: {
                MathsLib.RNGMessage.NextLessThan left = (MathsLib.RNGMessage.NextLessThan)@this;
                MathsLib.RNGMessage.NextLessThan right = (MathsLib.RNGMessage.NextLessThan)that;
                // The int fields are compared first, so the reply channels are compared only when
                // those already match.
                if (left.item1 == right.item1) {
                    return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Control.FSharpAsyncReplyChannel<int>>(comp, left.item2, right.item2);
                }
                return false;
            }
            case 2: {
                MathsLib.RNGMessage.NextBetween left = (MathsLib.RNGMessage.NextBetween)@this;
                MathsLib.RNGMessage.NextBetween right = (MathsLib.RNGMessage.NextBetween)that;
                if (left.item1 == right.item1) {
                    if (left.item2 == right.item2) {
                        return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Control.FSharpAsyncReplyChannel<int>>(comp, left.item3, right.item3);
                    }
                    return false;
                }
                return false;
            }
            case 3: {
                MathsLib.RNGMessage.NextDouble left = (MathsLib.RNGMessage.NextDouble)@this;
                MathsLib.RNGMessage.NextDouble right = (MathsLib.RNGMessage.NextDouble)that;
                return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Control.FSharpAsyncReplyChannel<double>>(comp, left.item, right.item);
            }
            case 4: {
                MathsLib.RNGMessage.NextBytes left = (MathsLib.RNGMessage.NextBytes)@this;
                MathsLib.RNGMessage.NextBytes right = (MathsLib.RNGMessage.NextBytes)that;
                return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<byte[]>(comp, left.item, right.item);
            }
            }
        }
        
        /// <summary>
        /// Equality without a comparer argument, using the ER-mode generic equality intrinsic. It
        /// checks _tag first, so values of different cases give false instead of reaching a failing
        /// cast.
        /// </summary>
        internal static bool EqualRngMessage(MathsLib.RNGMessage @this, MathsLib.RNGMessage obj, Microsoft.FSharp.Core.Unit unitVar) {
            int thisTag = @this._tag;
            int objTag = obj._tag;
            if (thisTag == objTag) {
                switch (@this.Tag) {
                default: {
                    MathsLib.RNGMessage.Next left = (MathsLib.RNGMessage.Next)@this;
                    MathsLib.RNGMessage.Next right = (MathsLib.RNGMessage.Next)obj;
                    return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Control.FSharpAsyncReplyChannel<int>>(left.item, right.item);
                }
                case 1: {
                    MathsLib.RNGMessage.NextLessThan left = (MathsLib.RNGMessage.NextLessThan)@this;
                    MathsLib.RNGMessage.NextLessThan right = (MathsLib.RNGMessage.NextLessThan)obj;
                    if (left.item1 == right.item1) {
                        return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Control.FSharpAsyncReplyChannel<int>>(left.item2, right.item2);
                    }
                    return false;
                }
                case 2: {
                    MathsLib.RNGMessage.NextBetween left = (MathsLib.RNGMessage.NextBetween)@this;
                    MathsLib.RNGMessage.NextBetween right = (MathsLib.RNGMessage.NextBetween)obj;
                    if (left.item1 == right.item1) {
                        if (left.item2 == right.item2) {
                            return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Control.FSharpAsyncReplyChannel<int>>(left.item3, right.item3);
                        }
                        return false;
                    }
                    return false;
                }
                case 3: {
                    MathsLib.RNGMessage.NextDouble left = (MathsLib.RNGMessage.NextDouble)@this;
                    MathsLib.RNGMessage.NextDouble right = (MathsLib.RNGMessage.NextDouble)obj;
                    return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Control.FSharpAsyncReplyChannel<double>>(left.item, right.item);
                }
                case 4: {
                    MathsLib.RNGMessage.NextBytes left = (MathsLib.RNGMessage.NextBytes)@this;
                    MathsLib.RNGMessage.NextBytes right = (MathsLib.RNGMessage.NextBytes)obj;
                    return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<byte[]>(left.item, right.item);
                }
                }
            }
            // Reached only when the two tags differ.
            return false;
        }
        
        /// <summary>
        /// The InitState field initializer runs before this body. seedGenerator is assigned before
        /// StaticCounter is published with Volatile.Write, so a thread that volatile-reads
        /// StaticCounter and sees 1 also sees seedGenerator set. Swapping these two lines would
        /// drop that guarantee.
        /// </summary>
        static RngAgentSupport() {
            MathsLib.LockingRandom.seedGenerator = new System.Random();
            System.Threading.Volatile.Write(ref MathsLib.LockingRandom.StaticCounter, 1);
            AngleCosine = MathsLib.Trigonometry.CosineFunction.Instance;
            AngleSine = MathsLib.Trigonometry.SineFunction.Instance;
            AngleTangent = MathsLib.Trigonometry.TangentFunction.Instance;
            ArcCosine = MathsLib.Trigonometry.ArcCosineFunction.Instance;
            ArcSine = MathsLib.Trigonometry.ArcSineFunction.Instance;
            ArcTangent = MathsLib.Trigonometry.ArcTangentFunction.Instance;
        }

        /// <summary>
        /// Wraps a ReceiveLoop in Delay, so no message is received until the returned async
        /// actually runs. Every handler branch ends by calling this again, which builds the next
        /// iteration lazily. The loop has no exit branch, so it never completes with a TResult on
        /// its own.
        /// </summary>
        internal static Microsoft.FSharp.Control.FSharpAsync<TResult> MakeLoop<TResult>(System.Random ran, Microsoft.FSharp.Control.FSharpMailboxProcessor<MathsLib.RNGMessage> inbox, Microsoft.FSharp.Core.Unit unitVar0) {
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<TResult>(new RngAgentSupport.ReceiveLoop<TResult>(ran, inbox));
        }
        
        /// <summary>
        /// Handles one received message and returns the next loop iteration. Because the next
        /// Receive starts only after this returns, the shared Random is never used by two messages
        /// at once.
        /// </summary>
        [System.Serializable]
        internal sealed class RngMessageHandler<TResult> : Microsoft.FSharp.Core.FSharpFunc<MathsLib.RNGMessage, Microsoft.FSharp.Control.FSharpAsync<TResult>> {
            public System.Random ran;
            
            public Microsoft.FSharp.Control.FSharpMailboxProcessor<MathsLib.RNGMessage> inbox;
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal RngMessageHandler(System.Random ran, Microsoft.FSharp.Control.FSharpMailboxProcessor<MathsLib.RNGMessage> inbox) {
                this.ran = ran;
                this.inbox = inbox;
            }
            
            public override Microsoft.FSharp.Control.FSharpAsync<TResult> Invoke(MathsLib.RNGMessage msg) {
                // Tag 0 and any unlisted tag are handled as a Next request.
                switch (msg.Tag) {
                default: {
                    MathsLib.RNGMessage.Next next = (MathsLib.RNGMessage.Next)msg;
                    Microsoft.FSharp.Control.FSharpAsyncReplyChannel<int> reply = next.item;
                    reply.Reply(ran.Next());
                    return RngAgentSupport.MakeLoop<TResult>(ran, inbox, null);
                }
                case 1: {
                    MathsLib.RNGMessage.NextLessThan lessThan = (MathsLib.RNGMessage.NextLessThan)msg;
                    Microsoft.FSharp.Control.FSharpAsyncReplyChannel<int> reply = lessThan.item2;
                    int max = lessThan.item1;
                    // Next(max) returns a value from 0 up to max - 1, for example 0..9 for max 10,
                    // and 0 when max is 0. A negative max throws ArgumentOutOfRangeException
                    // before Reply is called, so that caller gets no answer and no next iteration
                    // is returned.
                    reply.Reply(ran.Next(max));
                    return RngAgentSupport.MakeLoop<TResult>(ran, inbox, null);
                }
                case 2: {
                    MathsLib.RNGMessage.NextBetween between = (MathsLib.RNGMessage.NextBetween)msg;
                    Microsoft.FSharp.Control.FSharpAsyncReplyChannel<int> reply = between.item3;
                    int min = between.item1;
                    int max = between.item2;
                    // min is inclusive and max exclusive: min 3 with max 6 yields 3, 4 or 5, and
                    // min equal to max yields min. If min is greater than max, Next throws before
                    // any reply is sent.
                    reply.Reply(ran.Next(min, max));
                    return RngAgentSupport.MakeLoop<TResult>(ran, inbox, null);
                }
                case 3: {
                    MathsLib.RNGMessage.NextDouble nextDouble = (MathsLib.RNGMessage.NextDouble)msg;
                    Microsoft.FSharp.Control.FSharpAsyncReplyChannel<double> reply = nextDouble.item;
                    // NextDouble replies with a value in [0, 1).
                    reply.Reply(ran.NextDouble());
                    return RngAgentSupport.MakeLoop<TResult>(ran, inbox, null);
                }
                case 4: {
                    MathsLib.RNGMessage.NextBytes nextBytes = (MathsLib.RNGMessage.NextBytes)msg;
                    byte[] buffer = nextBytes.item;
                    // Fills the caller's own array in place on the agent's side. This case carries
                    // no reply channel, so nothing is sent back before the loop continues.
                    ran.NextBytes(buffer);
                    return RngAgentSupport.MakeLoop<TResult>(ran, inbox, null);
                }
                }
            }
        }
        
        /// <summary>
        /// The async body of one receive step. Its Invoke binds computation, the mailbox Receive,
        /// to binder, the message handler, using the activation context that carries the
        /// continuations.
        /// </summary>
        [System.Serializable]
        internal sealed class ReceiveBinder<TResult> : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Control.AsyncActivation<TResult>, Microsoft.FSharp.Control.AsyncReturn> {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Control.FSharpAsync<MathsLib.RNGMessage> computation;
            
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<MathsLib.RNGMessage, Microsoft.FSharp.Control.FSharpAsync<TResult>> binder;
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ReceiveBinder(Microsoft.FSharp.Control.FSharpAsync<MathsLib.RNGMessage> computation, Microsoft.FSharp.Core.FSharpFunc<MathsLib.RNGMessage, Microsoft.FSharp.Control.FSharpAsync<TResult>> binder) {
                this.computation = computation;
                this.binder = binder;
            }
            
            public override Microsoft.FSharp.Control.AsyncReturn Invoke(Microsoft.FSharp.Control.AsyncActivation<TResult> ctxt) {
                // Bind runs computation and passes the received message to binder, whose returned
                // async then continues in the same context.
                return Microsoft.FSharp.Control.AsyncPrimitives.Bind<TResult, MathsLib.RNGMessage>(ctxt, this.computation, this.binder);
            }
        }
        
        /// <summary>
        /// One loop iteration, created fresh by each MakeLoop call and carrying the same Random and
        /// inbox forward.
        /// </summary>
        [System.Serializable]
        internal sealed class ReceiveLoop<TResult> : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Control.FSharpAsync<TResult>> {
            public System.Random ran;
            
            public Microsoft.FSharp.Control.FSharpMailboxProcessor<MathsLib.RNGMessage> inbox;
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ReceiveLoop(System.Random ran, Microsoft.FSharp.Control.FSharpMailboxProcessor<MathsLib.RNGMessage> inbox) {
                this.ran = ran;
                this.inbox = inbox;
            }
            
            public override Microsoft.FSharp.Control.FSharpAsync<TResult> Invoke(Microsoft.FSharp.Core.Unit unitVar) {
                // A null option is F#'s None, so Receive waits with no timeout.
                Microsoft.FSharp.Control.FSharpAsync<MathsLib.RNGMessage> receive = inbox.Receive((Microsoft.FSharp.Core.FSharpOption<int>)null);
                // A new handler is made for each iteration, sharing the same ran and inbox.
                Microsoft.FSharp.Core.FSharpFunc<MathsLib.RNGMessage, Microsoft.FSharp.Control.FSharpAsync<TResult>> handler = new RngAgentSupport.RngMessageHandler<TResult>(ran, inbox);
                return Microsoft.FSharp.Control.AsyncPrimitives.MakeAsync<TResult>(new RngAgentSupport.ReceiveBinder<TResult>(receive, handler));
            }
        }
        
        /// <summary>
        /// Has the inbox-to-Async&lt;unit&gt; shape that a MailboxProcessor body takes, and starts
        /// the loop with TResult set to Unit. ran is captured here, so every iteration of an agent
        /// built from this object uses that one Random.
        /// </summary>
        [System.Serializable]
        internal sealed class AgentLoopStarter : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Control.FSharpMailboxProcessor<MathsLib.RNGMessage>, Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit>> {
            public System.Random ran;
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal AgentLoopStarter(System.Random ran) {
                this.ran = ran;
            }
            
            public override Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> Invoke(Microsoft.FSharp.Control.FSharpMailboxProcessor<MathsLib.RNGMessage> inbox) {
                return RngAgentSupport.MakeLoop<Microsoft.FSharp.Core.Unit>(ran, inbox, null);
            }
        }
        
        /// <summary>
        /// Turns a reply channel into a Next message, which is the builder shape used when posting
        /// and waiting for a reply. It holds no state, so one shared Instance serves every request.
        /// </summary>
        [System.Serializable]
        internal sealed class NextIntRequest : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Control.FSharpAsyncReplyChannel<int>, MathsLib.RNGMessage> {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal NextIntRequest() {
            }
            
            public override MathsLib.RNGMessage Invoke(Microsoft.FSharp.Control.FSharpAsyncReplyChannel<int> reply) {
                return MathsLib.RNGMessage.NewNext(reply);
            }
            
            internal static readonly RngAgentSupport.NextIntRequest Instance = new RngAgentSupport.NextIntRequest();
        }
        
        /// <summary>
        /// Captures max, so a new object is needed for each distinct bound. It puts max in item1
        /// and the reply in item2, which is the field order the handler reads.
        /// </summary>
        [System.Serializable]
        internal sealed class NextUpToRequest : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Control.FSharpAsyncReplyChannel<int>, MathsLib.RNGMessage> {
            public int max;
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal NextUpToRequest(int max) {
                this.max = max;
            }
            
            public override MathsLib.RNGMessage Invoke(Microsoft.FSharp.Control.FSharpAsyncReplyChannel<int> reply) {
                return MathsLib.RNGMessage.NewNextLessThan(max, reply);
            }
        }
        
        /// <summary>
        /// Captures both bounds and places them as item1 = min and item2 = max, the order the
        /// handler passes to Random.Next(min, max).
        /// </summary>
        [System.Serializable]
        internal sealed class NextInRangeRequest : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Control.FSharpAsyncReplyChannel<int>, MathsLib.RNGMessage> {
            public int min;
            
            public int max;
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal NextInRangeRequest(int min, int max) {
                this.min = min;
                this.max = max;
            }
            
            public override MathsLib.RNGMessage Invoke(Microsoft.FSharp.Control.FSharpAsyncReplyChannel<int> reply) {
                return MathsLib.RNGMessage.NewNextBetween(min, max, reply);
            }
        }
        
        /// <summary>
        /// Stateless like NextIntRequest, so one shared Instance is reused.
        /// </summary>
        [System.Serializable]
        internal sealed class NextDoubleRequest : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Control.FSharpAsyncReplyChannel<double>, MathsLib.RNGMessage> {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal NextDoubleRequest() {
            }
            
            public override MathsLib.RNGMessage Invoke(Microsoft.FSharp.Control.FSharpAsyncReplyChannel<double> reply) {
                return MathsLib.RNGMessage.NewNextDouble(reply);
            }
            
            internal static readonly RngAgentSupport.NextDoubleRequest Instance = new RngAgentSupport.NextDoubleRequest();
        }
    }

    internal static class QuaternionBuilder {
        /// <summary>
        /// Builds a rotation from the angle between the two vectors and an axis perpendicular to
        /// both.
        /// </summary>
        internal static MathsLib.Quaternion FromVectors(MathsLib.Vector3d vec0, MathsLib.Vector3d vec1) {
            MathsLib.Angle angle = vec0.AngleBetween(vec1);
            MathsLib.Angle zero = new MathsLib.Angle(0d);
            // Only an angle exactly equal to 0 takes the identity branch, compared with F#'s
            // generic equality comparer, and any tiny nonzero angle goes to the axis branch. For
            // vectors pointing the same way the cross product is zero, and this branch keeps it
            // from being normalised.
            if (angle.Equals(zero, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer)) {
                return MathsLib.Quaternion.One;
            } else {
                // The cross product is perpendicular to both inputs, and normalising it gives the
                // unit-length axis passed with the angle.
                return MathsLib.Quaternion.FromAngleAndAxis(angle, vec0.Cross(vec1).Normalised);
            }
        }
    }
}
