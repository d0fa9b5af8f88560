using Calabash.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using RENTEVIA.Common.Extensions;
using Xilium.CefGlue;

namespace RENTEVIA.Services
{
    /// <summary>
    /// Reads what the Taobao live console's pages receive: the push address (published as
    /// <see cref="TaobaoStreamLiveCode"/>, split at its last '/' into server and key) and the live
    /// room's address (<see cref="TaobaoLiveRoomUrl"/>).
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    sealed class TaobaoStreamCodeRequestHandler : CefRequestHandler, ITaobaoStreamCodeRequestHandler
    {
        private readonly IMessageBus messageBus;

        public TaobaoStreamCodeRequestHandler(IMessageBus messageBus)
        {
            this.messageBus = messageBus;
        }

        protected override CefResourceRequestHandler GetResourceRequestHandler(CefBrowser browser, CefFrame frame, CefRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            return new CapturedResourceRequestHandler(s => new TaobaoVideoDownloadCefResponseFilter(s), OnLoaded);
        }

        private void OnLoaded(CefFrame frame, string url, string body)
        {
            var pushUrl = body.GetRegex("rtmp://[^\"'\\s<]+");
            var index = pushUrl?.LastIndexOf('/') ?? -1;
            if (index > "rtmp://".Length)
            {
                messageBus.Publish(new TaobaoStreamLiveCode
                {
                    IsSuccess = true,
                    LiveUrl = pushUrl.Substring(0, index),
                    LiveCode = pushUrl.Substring(index + 1)
                });
            }
            var liveRoomUrl = body.GetRegex("(?i)\"(?:liveUrl|shareUrl|liveDetailUrl)\"\\s*:\\s*\"(https?:[^\"]+)\"", 1);
            if (!string.IsNullOrEmpty(liveRoomUrl))
            {
                messageBus.Publish(new TaobaoLiveRoomUrl { LiveUrl = liveRoomUrl });
            }
        }
    }

    /// <summary>
    /// Reads the channel, column and account of the live room page (<see cref="TaobaoLiveRoomInfo"/>).
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    sealed class TaobaoStreamCodeLiveRoomInfoRequestHandler : CefRequestHandler, ITaobaoStreamCodeLiveRoomInfoRequestHandler
    {
        private readonly IMessageBus messageBus;

        public TaobaoStreamCodeLiveRoomInfoRequestHandler(IMessageBus messageBus)
        {
            this.messageBus = messageBus;
        }

        protected override CefResourceRequestHandler GetResourceRequestHandler(CefBrowser browser, CefFrame frame, CefRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            return new CapturedResourceRequestHandler(s => new TaobaoVideoDownloadCefResponseFilter(s), OnLoaded);
        }

        private void OnLoaded(CefFrame frame, string url, string body)
        {
            var channel = body.GetRegex("(?i)\"channel\"\\s*:\\s*\"?(\\w+)", 1);
            var column = body.GetRegex("(?i)\"column\"\\s*:\\s*\"?(\\w+)", 1);
            if (string.IsNullOrEmpty(channel) || string.IsNullOrEmpty(column))
            {
                return;
            }
            messageBus.Publish(new TaobaoLiveRoomInfo
            {
                LiveUrl = frame.Url,
                TypeCode_Channel = channel,
                TypeCode_Column = column,
                accountId = body.GetRegex("(?i)\"accountId\"\\s*:\\s*\"?(\\w+)", 1)
            });
        }
    }

    [Inject(LifetimeType.Singleton)]
    sealed class TaobaoStreamCodeLoadHandler : CefLoadHandler, ITaobaoStreamCodeLoadHandler
    {
    }

    [Inject(LifetimeType.Singleton)]
    sealed class TaobaoStreamCodeDisplayHandler : CefDisplayHandler, ITaobaoStreamCodeDisplayHandler
    {
    }

    [Inject(LifetimeType.Singleton)]
    sealed class TaobaoStreamCodeDialogHandler : ITaobaoStreamCodeDialogHandler
    {
    }

    /// <summary>
    /// Reads the video address that the Taobao replay page receives (<see cref="ReplayUrl"/>).
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    sealed class TaobaoVideoDownloadRequestHandler : CefRequestHandler, ITaobaoVideoDownloadRequestHandler
    {
        private readonly IMessageBus messageBus;

        public TaobaoVideoDownloadRequestHandler(IMessageBus messageBus)
        {
            this.messageBus = messageBus;
        }

        protected override CefResourceRequestHandler GetResourceRequestHandler(CefBrowser browser, CefFrame frame, CefRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            return new CapturedResourceRequestHandler(s => new TaobaoVideoDownloadCefResponseFilter(s), OnLoaded);
        }

        private void OnLoaded(CefFrame frame, string url, string body)
        {
            var videoUrl = body.GetRegex("https?:[^\"'\\s<>]+?\\.(?:mp4|m3u8|flv)(?:\\?[^\"'\\s<>]*)?");
            if (!string.IsNullOrEmpty(videoUrl))
            {
                messageBus.Publish(new ReplayUrl(videoUrl));
            }
        }
    }
}
