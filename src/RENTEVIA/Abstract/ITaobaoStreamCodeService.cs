/*
 * Extends the stream-code service with getters for the request, load, display and dialog handlers,
 * plus a second request handler named for the live room.
 */
namespace RENTEVIA.Abstract
{
    /// <summary>
    /// 淘宝推流码服务接口
    /// </summary>
    public interface ITaobaoStreamCodeService:IStreamCodeService
    {
        IRequestHandler GetRequestHandler();
        ILoadHandler GetLoadHandler();
        IDisplayHandler GetDisplayHandler();
        IDialogHandler GetDialogHandler();
        IRequestHandler GetLiveRoomRequestHandler();
    }
}
