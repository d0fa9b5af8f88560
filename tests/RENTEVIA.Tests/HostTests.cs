using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Calabash.Common;
using Calabash.UI.Common;
using LiveTool.Interface;
using LiveTool.Interface.Services;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using RENTEVIA.Services;
using RENTEVIA.UI.ViewModels;
using Xunit;

namespace RENTEVIA.Tests
{
    public class HostTests
    {
        [Fact]
        public void Container_registers_inject_classes_by_their_forms()
        {
            using var host = new HostFixture();

            // Singletons are one object as themselves and as each interface; the host activates
            // the socket handlers through IWebSocketMessageHandler.
            var handlers = host.Resolve<IEnumerable<IWebSocketMessageHandler>>().ToList();
            Assert.Contains(host.Resolve<IMultiPushSocketProvider>(), handlers);
            Assert.Same(host.Resolve<MultiPushSocketProvider>(), host.Resolve<IMultiPushSocketProvider>());
            Assert.Contains(handlers, h => h is IDanmuWebsocketManager);
            // The bare attribute is a singleton.
            Assert.Same(host.Resolve<IAppResourceProvider>(), host.Resolve<IAppResourceProvider>());
            // A keyed view model comes by its key and by its interface, a new one each time.
            var pro = host.Container.ResolveKeyed<IViewModel>("vm.assistant.rentevia.multiPushPro");
            Assert.IsType<MultiPushPro>(pro);
            Assert.NotSame(pro, host.Resolve<IMultiPushPro>());
            Assert.Same(host.Resolve<ILiveModule>(), host.Resolve<ICalabashServiceProvider>().GetService<ILiveModule>());
            // ReportService reads both stores as ILocalStorage.
            Assert.IsAssignableFrom<ILocalStorage>(host.Resolve<ICalabashStorage>());
            Assert.IsAssignableFrom<ILocalStorage>(host.Resolve<IWorkDirectoryStorage>());
        }

        [Fact]
        public async Task Local_server_routes_a_client_by_business_key()
        {
            using var host = new HostFixture();
            var provider = host.Resolve<MultiPushSocketProvider>();
            provider.AddHandler<MultiPushConnectStatusMessage>(m => provider.Send("status " + m.Code));

            using (var socket = await host.ConnectAsync("multipush"))
            {
                await socket.SendTextAsync("{\"cmd\":\"Status\",\"status_code\":\"7\"}");
                Assert.Equal("status 7", await socket.ReceiveTextAsync());
                Assert.True(provider.HasClient);
                await socket.Socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
            }
            for (var i = 0; i < 100 && provider.HasClient; i++)
                await Task.Delay(20);
            Assert.False(provider.HasClient);

            await Assert.ThrowsAnyAsync<WebSocketException>(() => host.ConnectAsync("nothing"));
        }
    }
}
