/*
 * A singleton service that receives a message bus and a Taobao video download request handler
 * through its constructor, and hands that same handler out as its web request handler.
 */
using Calabash.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Utils;
using Newtonsoft.Json;


using LiveTool.Interface;
using Microsoft.Extensions.Configuration;

namespace RENTEVIA.Services
{
    [Inject(LifetimeType.Singleton)]
    internal class TaobaoLiveService : ITaobaoLiveService
    {
        private readonly IMessageBus eventEmitter;

        private readonly ITaobaoVideoDownloadRequestHandler handler;

        public TaobaoLiveService(IMessageBus eventEmitter, 
             ITaobaoVideoDownloadRequestHandler handler)
        {
            this.eventEmitter = eventEmitter;
            this.handler = handler;
        }

        public IRequestHandler GetWebHandler()
        {
            // Returns the injected field itself, so every caller gets the same handler object for
            // the life of the singleton.
            return handler;
        }
    }
}
