namespace RENTEVIA.Abstract
{
    /// <summary>
    /// Taobao stream code window.
    /// </summary>
    public interface ITaobaoStreamCode : IStreamCodeWindow
    {
    }

    /// <summary>
    /// Hidden browser of the Taobao live room, held by the console window.
    /// </summary>
    public interface ITaobaoStreamCodeLiveRoomInfoWeb
    {
    }
}
