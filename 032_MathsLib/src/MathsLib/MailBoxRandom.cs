using Adapters;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace MathsLib
{
    public class MailBoxRandom
    {
        internal FSharpMailboxProcessor<RNGMessage> processor;

        public MailBoxRandom()
        {
            processor = FSharpMailboxProcessor<RNGMessage>.Start(new RngAgentSupport.AgentLoopStarter(new System.Random()), null);
        }

        /// <summary>
        /// Each call blocks until the mailbox agent replies, so all draws are serialised through
        /// one agent and callers on different threads never share generator state directly.
        /// </summary>
        public int Next()
        {
            return processor.PostAndReply<int>(RngAgentSupport.NextIntRequest.Instance, null);
        }

        public int Next(int max)
        {
            return processor.PostAndReply<int>(new RngAgentSupport.NextUpToRequest(max), null);
        }

        public int Next(int min, int max)
        {
            return processor.PostAndReply<int>(new RngAgentSupport.NextInRangeRequest(min, max), null);
        }

        public double NextDouble()
        {
            return processor.PostAndReply<double>(FuncConvert.FromFunc<FSharpAsyncReplyChannel<double>, RNGMessage>(n => RNGMessage.NewNextDouble(n)), null);
        }

        /// <summary>
        /// The NextBytes message carries no reply channel, so a Next draw posted after it is waited
        /// on: the agent handles messages in order, so its reply means the buffer has been filled.
        /// </summary>
        public void NextBytes(byte[] buffer)
        {
            processor.Post(RNGMessage.NewNextBytes(buffer));
            Next();
        }
    }
}
