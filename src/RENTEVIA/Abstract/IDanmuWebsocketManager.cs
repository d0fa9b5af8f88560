using Calabash.Common;

namespace RENTEVIA.Abstract
{
    /// <summary>
    /// Serves the danmu pages that connect to the local WebSocket server.
    /// </summary>
    public interface IDanmuWebsocketManager : IWebSocketMessageHandler, IWebSocketClientProvider
    {
    }

    /// <summary>
    /// The danmu manager of each platform.
    /// </summary>
    public interface IDouyinDanmu
    {
    }

    public interface ITaobaoDanmu
    {
    }

    public interface IKuaishouDanmu
    {
    }

    public interface IPinduoduoDanmu
    {
    }

    public interface IJingdongDanmu
    {
    }
}
