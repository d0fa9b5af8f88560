using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Calabash.Common;

namespace LiveTool.Common
{
    /// <summary>
    /// The local WebSocket server on 127.0.0.1. A client connects to
    /// <c>ws://127.0.0.1:&lt;port&gt;/&lt;business key&gt;</c> and is handed to the handler registered
    /// under that key (case-insensitive); any other request is answered 404.
    /// </summary>
    public class WebSocketServer : IWebSocketMessageHandlerRegister, IAppConfigure, IDisposable
    {
        private const string AcceptGuid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
        private readonly ConcurrentDictionary<string, IWebSocketMessageHandler> handlers = new ConcurrentDictionary<string, IWebSocketMessageHandler>(StringComparer.OrdinalIgnoreCase);
        private readonly TcpListener listener;
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

        /// <param name="port">The port to listen on; 0 takes a free one.</param>
        public WebSocketServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int HttpPort => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>
        /// False when the key already has a handler.
        /// </summary>
        public bool Register(string business_key, IWebSocketMessageHandler handler)
        {
            return handlers.TryAdd(business_key, handler);
        }

        public void Start()
        {
            listener.Start();
            Task.Run(AcceptAsync);
        }

        public void Dispose()
        {
            cancellation.Cancel();
            listener.Stop();
        }

        private async Task AcceptAsync()
        {
            while (!cancellation.IsCancellationRequested)
            {
                TcpClient tcp;
                try
                {
                    tcp = await listener.AcceptTcpClientAsync(cancellation.Token);
                }
                catch (Exception ex) when (ex is SocketException || ex is OperationCanceledException || ex is ObjectDisposedException)
                {
                    return;
                }
                _ = Task.Run(() => ServeAsync(tcp));
            }
        }

        private async Task ServeAsync(TcpClient tcp)
        {
            using (tcp)
            {
                var stream = tcp.GetStream();
                var lines = (await ReadHeadAsync(stream)).Split("\r\n");
                var target = lines[0].Split(' ').ElementAtOrDefault(1) ?? "";
                var key = target.Split('?')[0].Trim('/');
                var socketKey = lines.Skip(1).Select(l => l.Split(':', 2)).Where(p => p.Length == 2 && p[0].Trim().Equals("Sec-WebSocket-Key", StringComparison.OrdinalIgnoreCase))
                    .Select(p => p[1].Trim()).FirstOrDefault();
                if (socketKey == null || !handlers.TryGetValue(key, out var handler))
                {
                    await WriteAsync(stream, "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                    return;
                }
                var accept = Convert.ToBase64String(SHA1.HashData(Encoding.ASCII.GetBytes(socketKey + AcceptGuid)));
                await WriteAsync(stream, $"HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: {accept}\r\n\r\n");
                using (var socket = WebSocket.CreateFromStream(stream, new WebSocketCreationOptions { IsServer = true, KeepAliveInterval = TimeSpan.FromSeconds(30) }))
                {
                    var client = new WebSocketClient(socket);
                    handler.OnClientConnect(client);
                    try
                    {
                        await ReceiveAsync(socket, client, handler);
                    }
                    catch (Exception ex) when (ex is WebSocketException || ex is IOException || ex is OperationCanceledException)
                    {
                    }
                    finally
                    {
                        handler.OnClientClosed(client);
                    }
                }
            }
        }

        private async Task ReceiveAsync(WebSocket socket, IWebSocketClient client, IWebSocketMessageHandler handler)
        {
            var buffer = new byte[8192];
            var message = new MemoryStream();
            while (socket.State == WebSocketState.Open)
            {
                var result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancellation.Token);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, cancellation.Token);
                    return;
                }
                message.Write(buffer, 0, result.Count);
                if (result.EndOfMessage)
                {
                    handler.OnCleintData(client, message.ToArray(), result.MessageType == WebSocketMessageType.Text ? MessageType.Text : MessageType.Binary);
                    message.SetLength(0);
                }
            }
        }

        /// <summary>
        /// The request line and headers; a WebSocket client sends nothing more before the answer.
        /// </summary>
        private static async Task<string> ReadHeadAsync(Stream stream)
        {
            var head = new StringBuilder();
            var buffer = new byte[1024];
            while (head.Length < 16384 && !head.ToString().Contains("\r\n\r\n"))
            {
                var read = await stream.ReadAsync(buffer, 0, buffer.Length);
                if (read == 0)
                    break;
                head.Append(Encoding.ASCII.GetString(buffer, 0, read));
            }
            return head.ToString();
        }

        private static Task WriteAsync(Stream stream, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            return stream.WriteAsync(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// One connection; sends from several threads go out one at a time, and a send to a
        /// closing connection is dropped.
        /// </summary>
        class WebSocketClient : IWebSocketClient
        {
            private readonly WebSocket socket;

            internal WebSocketClient(WebSocket socket)
            {
                this.socket = socket;
            }

            public string Id { get; } = Guid.NewGuid().ToString("N");

            public void Send(byte[] data, MessageType messageType)
            {
                lock (socket)
                {
                    try
                    {
                        socket.SendAsync(new ArraySegment<byte>(data), messageType == MessageType.Text ? WebSocketMessageType.Text : WebSocketMessageType.Binary, true, CancellationToken.None).GetAwaiter().GetResult();
                    }
                    catch (Exception ex) when (ex is WebSocketException || ex is IOException || ex is ObjectDisposedException)
                    {
                    }
                }
            }
        }
    }
}
