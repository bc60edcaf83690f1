// Stand-in for EmbedIO, which is not available to this build: the WebSocket module (upgrade on the server's own port, framing by System.Net.WebSockets.WebSocketProtocol).
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace EmbedIO.WebSockets
{
    public interface IWebSocketContext
    {
        /// <summary>Unique per connection.</summary>
        string HttpContextId { get; }
        IPEndPoint RemoteEndPoint { get; }
    }

    /// <summary>Only in OnMessageReceivedAsync's signature: the program reads none of its members, so it has none.</summary>
    public interface IWebSocketReceiveResult
    {
    }

    /// <summary>
    /// Accepts WebSocket upgrades under the url path and calls the overridables per connection. Messages are reassembled
    /// before OnMessageReceivedAsync; sends to one connection are serialized.
    /// </summary>
    public abstract class WebSocketModule : WebModuleBase
    {
        private const string Guid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
        private readonly bool watchdog;

        protected WebSocketModule(string urlPath, bool enableConnectionWatchdog) : base(urlPath)
        {
            watchdog = enableConnectionWatchdog;
        }

        /// <summary>Encoding of text messages.</summary>
        protected System.Text.Encoding Encoding { get; set; } = new UTF8Encoding(false);

        protected abstract Task OnMessageReceivedAsync(IWebSocketContext context, byte[] buffer, IWebSocketReceiveResult result);

        protected virtual Task OnClientConnectedAsync(IWebSocketContext context) => Task.CompletedTask;

        protected virtual Task OnClientDisconnectedAsync(IWebSocketContext context) => Task.CompletedTask;

        /// <summary>Sends a text message; errors (e.g. a closed connection) are swallowed.</summary>
        protected Task SendAsync(IWebSocketContext context, string payload)
            => (context as Connection)?.SendAsync(Encoding.GetBytes(payload ?? ""), WebSocketMessageType.Text) ?? Task.CompletedTask;

        /// <summary>Starts the closing handshake; the connection is cut if the peer does not answer within 5 seconds.</summary>
        protected Task CloseAsync(IWebSocketContext context)
            => (context as Connection)?.CloseAsync() ?? Task.CompletedTask;

        protected override async Task<bool> OnRequestAsync(IHttpContext context, string relativePath)
        {
            var http = context as HttpContext;
            var headers = context.Request.Headers;
            var key = headers["Sec-WebSocket-Key"];
            if (http == null || context.Request.HttpVerb != HttpVerbs.Get
                || !string.Equals(headers["Upgrade"], "websocket", StringComparison.OrdinalIgnoreCase)
                || (headers["Connection"] ?? "").IndexOf("upgrade", StringComparison.OrdinalIgnoreCase) < 0
                || string.IsNullOrEmpty(key))
                return false;
            if (headers["Sec-WebSocket-Version"] != "13")
            {
                context.Response.Headers["Sec-WebSocket-Version"] = "13";
                throw HttpException.BadRequest("Unsupported WebSocket version");
            }

            string accept;
            using (var sha1 = SHA1.Create())
                accept = Convert.ToBase64String(sha1.ComputeHash(System.Text.Encoding.ASCII.GetBytes(key.Trim() + Guid)));
            http.Upgraded = true;
            var client = http.Client;
            client.ReceiveTimeout = 0;
            if (watchdog)
                client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
            http.Connection.WriteAscii("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\n"
                + "Sec-WebSocket-Accept: " + accept + "\r\n\r\n");
            http.Connection.Flush();

            var socket = WebSocketProtocol.CreateFromStream(http.Connection, true, null,
                watchdog ? TimeSpan.FromSeconds(30) : Timeout.InfiniteTimeSpan);
            var connection = new Connection(socket, context, client);
            await RunAsync(connection).ConfigureAwait(false);
            return true;
        }

        private async Task RunAsync(Connection connection)
        {
            var socket = connection.Socket;
            try
            {
                await OnClientConnectedAsync(connection).ConfigureAwait(false);
                var buffer = new byte[16 * 1024];
                var message = new MemoryStream();
                while (socket.State == WebSocketState.Open || socket.State == WebSocketState.CloseSent)
                {
                    var received = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).ConfigureAwait(false);
                    if (received.MessageType == WebSocketMessageType.Close)
                    {
                        if (socket.State == WebSocketState.CloseReceived)
                            await connection.CloseAsync().ConfigureAwait(false);
                        break;
                    }
                    message.Write(buffer, 0, received.Count);
                    if (!received.EndOfMessage)
                        continue;
                    var data = message.ToArray();
                    message.SetLength(0);
                    try
                    {
                        await OnMessageReceivedAsync(connection, data, new ReceiveResult()).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        WebServer.Log("WebSocket message handler failed: " + e);
                    }
                }
            }
            catch (Exception)
            {
                // connection broken or aborted
            }
            finally
            {
                try
                {
                    await OnClientDisconnectedAsync(connection).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    WebServer.Log("WebSocket disconnect handler failed: " + e);
                }
                connection.Abort();
            }
        }

        /// <summary>
        /// This result is empty for every message, unlike EmbedIO's, which carries the byte count,
        /// the end-of-message flag and the message type.
        /// </summary>
        private sealed class ReceiveResult : IWebSocketReceiveResult
        {
        }

        private sealed class Connection : IWebSocketContext
        {
            private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
            private readonly TcpClient client;

            public Connection(WebSocket socket, IHttpContext http, TcpClient client)
            {
                Socket = socket;
                this.client = client;
                HttpContextId = http.Id;
                RemoteEndPoint = http.RemoteEndPoint;
            }

            public WebSocket Socket { get; }
            public string HttpContextId { get; }
            public IPEndPoint RemoteEndPoint { get; }

            public async Task SendAsync(byte[] data, WebSocketMessageType type)
            {
                await sendLock.WaitAsync().ConfigureAwait(false);
                try
                {
                    if (Socket.State == WebSocketState.Open || Socket.State == WebSocketState.CloseReceived)
                        await Socket.SendAsync(new ArraySegment<byte>(data), type, true, CancellationToken.None).ConfigureAwait(false);
                }
                catch (Exception)
                {
                }
                finally
                {
                    sendLock.Release();
                }
            }

            public async Task CloseAsync()
            {
                await sendLock.WaitAsync().ConfigureAwait(false);
                try
                {
                    if (Socket.State == WebSocketState.Open || Socket.State == WebSocketState.CloseReceived)
                        await Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).ConfigureAwait(false);
                }
                catch (Exception)
                {
                }
                finally
                {
                    sendLock.Release();
                }
                _ = Task.Delay(5000).ContinueWith(_ => Abort());
            }

            public void Abort()
            {
                try { Socket.Abort(); } catch (Exception) { }
                try { client.Close(); } catch (Exception) { }
            }
        }
    }
}
