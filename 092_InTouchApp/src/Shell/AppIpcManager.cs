/*
 * Passes single-line text messages between processes over a named pipe. The server side runs a
 * loop that accepts a connection, reads one line, closes the pipe and raises MessageReceived on a
 * separate task. The client side sends one line with ClientSendMessage. StopServer cancels the
 * loop's token and waits on the stored task. Each handler's exception is logged separately, so one
 * failing subscriber does not stop the others.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using InTouch.Conventions;
using System.Threading;
using System.Threading.Tasks;
using Velnonor.Logging;

namespace InTouch.App.Shell
{
    internal class AppIpcManager
    {
        private const string PipeName = "VELNONOR.InTouch.App.Ipc";

        private CancellationTokenSource _cancellationToken;
        private Task? _serverTask;

        internal event EventHandler<IpcEventArgs>? MessageReceived;

        internal void StartServer()
        {
            _cancellationToken = new CancellationTokenSource();
            _serverTask = Task.Factory.StartNew(ServerWork);
        }

        private async Task ServerWork()
        {
            while (!_cancellationToken.IsCancellationRequested)
            {
                var server = new NamedPipeServerStream(PipeName);
                // Cancelling the token makes this await throw OperationCanceledException, which
                // leaves the loop.
                await server.WaitForConnectionAsync(_cancellationToken.Token);
                var sr = new StreamReader(server);
                // Only the first line is read, so a client that writes several lines delivers just
                // the first. If nothing was written, the message is null.
                var message = sr.ReadLine();
                sr.Close();
                server.Close();

                // Observar: en un nuevo Task para que volver a llamar a 'read' no este en el mismo thread
                Task.Factory.StartNew(() => OnMessageReceived(message));
            }
        }

        private void OnMessageReceived(string message)
        {
            // Works on a snapshot of the subscribers taken at raise time, and each handler
            // receives its own IpcEventArgs.
            var eventHandlers = MessageReceived?.GetInvocationList();
            if (eventHandlers != null)
            {
                for (var i = 0; i < eventHandlers.Count(); i++)
                {
                    try
                    {
                        ((EventHandler<IpcEventArgs>)eventHandlers[i])(this, new IpcEventArgs { Message = message });
                    }
                    catch (Exception e)
                    {
                        Log.For(this).Error(e);
                    }
                }
            }
        }

        internal void StopServer()
        {
            _cancellationToken?.Cancel();
            _serverTask?.Wait();
        }

        /// <summary>
        /// Returns false only when no server accepts within the timeout. Other exceptions, such as
        /// I/O errors, propagate to the caller.
        /// </summary>
        internal bool ClientSendMessage(string message, TimeSpan timeout)
        {
            try
            {
                var client = new NamedPipeClientStream(PipeName);
                client.Connect(timeout);

                var writer = new StreamWriter(client);
                writer.WriteLine(message);
                writer.Close();
                client.Close();
                return true;
            }
            catch (TimeoutException)
            {
                return false;
            }
        }
    }

    internal class IpcEventArgs : EventArgs
    {
        public string? Message { get; set; }
    }
}
