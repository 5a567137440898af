/*
 * Supplies message publishers that send nothing. Each GetOrCreateMessagePublisher call returns a
 * new publisher whose publish methods ignore the payload and topic and report success at once.
 */
using System.Threading.Tasks;
using InTouch.IPC.Publisher.Abstractions;

namespace InTouch.SetupContentFileDownloader
{
    public class StubbedIPCPublisherFactory : IMessagePublisherFactory
    {
        private class StubbedMessagePublisher : IMessagePublisher
        {
            public void Dispose()
            {
            }

            /// <summary>
            /// These are explicit interface implementations, so they can be called only through an
            /// IMessagePublisher reference.
            /// </summary>
            Task<bool> IMessagePublisher.PublishByTopicAsync<T>(T payload, string topic)
            {
                return Task.FromResult(true);
            }

            Task<bool> IMessagePublisher.PublishAsync<T>(T payload)
            {
                return Task.FromResult(true);
            }
        }
        public IMessagePublisher GetOrCreateMessagePublisher(string hostName)
        {
            return new StubbedMessagePublisher();
        }

        public void Dispose()
        {
        }
    }
}
