namespace RENTEVIA.Abstract
{
    /// <summary>
    /// Browser handlers as the services hand them out. Request, load and display handlers derive
    /// from the engine's class of the same kind (CefRequestHandler, ...), which the browser view
    /// models cast back to.
    /// </summary>
    public interface IRequestHandler
    {
    }

    public interface ILoadHandler
    {
    }

    public interface IDisplayHandler
    {
    }

    public interface IDialogHandler
    {
    }

    /// <summary>
    /// Reads the app id and access token from the Kuaishou account page.
    /// </summary>
    public interface IKuaishouStreamCodeRequestHandler : IRequestHandler
    {
        string AppId { get; }

        string AccessToken { get; }

        /// <summary>
        /// Raised when the page has given both.
        /// </summary>
        event System.EventHandler AccountRead;
    }

    public interface IKuaishouStreamCodeLoadHandler : ILoadHandler
    {
    }

    /// <summary>
    /// Reads the stream URL and key and the live-room URL from the Taobao console.
    /// </summary>
    public interface ITaobaoStreamCodeRequestHandler : IRequestHandler
    {
    }

    public interface ITaobaoStreamCodeLoadHandler : ILoadHandler
    {
    }

    public interface ITaobaoStreamCodeDisplayHandler : IDisplayHandler
    {
    }

    public interface ITaobaoStreamCodeDialogHandler : IDialogHandler
    {
    }

    /// <summary>
    /// Reads the channel and column of the Taobao live room.
    /// </summary>
    public interface ITaobaoStreamCodeLiveRoomInfoRequestHandler : IRequestHandler
    {
    }

    /// <summary>
    /// Reads the video address from the Taobao replay page.
    /// </summary>
    public interface ITaobaoVideoDownloadRequestHandler : IRequestHandler
    {
    }
}
