using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using LiveTool.Common;
using LiveTool.UI;
using Microsoft.Extensions.Configuration;
using RENTEVIA.App;
using Xunit;

// The fixtures share process-wide state (environment, the OBS stand-in), so test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RENTEVIA.Tests
{
    /// <summary>
    /// The program's container, built by the host's own registration from the RENTEVIA assembly
    /// and the shipped appsettings.json, with the local WebSocket server started on a free
    /// 127.0.0.1 port and an app-data folder of its own (deleted on dispose unless handed in).
    /// </summary>
    public sealed class HostFixture : IDisposable
    {
        private readonly bool ownsAppData;

        /// <summary>
        /// The per-user application-data folder (XDG_CONFIG_HOME here) is a temp folder of the test run,
        /// so no test reads or writes the machine's own.
        /// </summary>
        static HostFixture()
        {
            var config_home = Path.Combine(Path.GetTempPath(), "rentevia-tests-config-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(config_home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config_home);
        }

        public HostFixture() : this(null)
        {
        }

        public HostFixture(string appDataPath)
        {
            ownsAppData = appDataPath == null;
            AppDataPath = appDataPath ?? Path.Combine(Path.GetTempPath(), "rentevia-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(AppDataPath);
            Server = new WebSocketServer(0);
            Server.Start();
            Configuration = new ConfigurationBuilder().SetBasePath(AppContext.BaseDirectory).AddJsonFile("appsettings.json", false).Build();
            Container = HostContainer.Create(Configuration, new AppHostConfigure(), AppDataPath, Server, new[] { typeof(AppHostConfigure).Assembly }).Build();
        }

        public IContainer Container { get; }

        public IConfiguration Configuration { get; }

        public WebSocketServer Server { get; }

        public int Port => Server.HttpPort;

        public string AppDataPath { get; }

        public T Resolve<T>() => Container.Resolve<T>();

        /// <summary>
        /// Connects to <c>ws://127.0.0.1:port/businessKey</c>.
        /// </summary>
        public async Task<TestSocket> ConnectAsync(string businessKey)
        {
            var socket = new ClientWebSocket();
            await socket.ConnectAsync(new Uri($"ws://127.0.0.1:{Port}/{businessKey}"), CancellationToken.None);
            return new TestSocket(socket);
        }

        public void Dispose()
        {
            Container.Dispose();
            Server.Dispose();
            if (ownsAppData)
                Directory.Delete(AppDataPath, true);
        }
    }

    /// <summary>
    /// A test's WebSocket client: text frames out and in.
    /// </summary>
    public sealed class TestSocket : IDisposable
    {
        public TestSocket(ClientWebSocket socket)
        {
            Socket = socket;
        }

        public ClientWebSocket Socket { get; }

        public Task SendTextAsync(string text)
        {
            return Socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None);
        }

        /// <summary>
        /// The next whole message as UTF-8 text; throws when none comes within the timeout.
        /// </summary>
        public async Task<string> ReceiveTextAsync(int timeoutMilliseconds = 5000)
        {
            using var timeout = new CancellationTokenSource(timeoutMilliseconds);
            var buffer = new byte[8192];
            var message = new MemoryStream();
            WebSocketReceiveResult result;
            do
            {
                result = await Socket.ReceiveAsync(new ArraySegment<byte>(buffer), timeout.Token);
                message.Write(buffer, 0, result.Count);
            }
            while (!result.EndOfMessage);
            return Encoding.UTF8.GetString(message.ToArray());
        }

        public void Dispose()
        {
            Socket.Dispose();
        }
    }
}
