/*
 * Exposes one call, GetWebHandler, which returns an IRequestHandler.
 */
namespace RENTEVIA.Abstract
{
    public interface ITaobaoLiveService
    {
        IRequestHandler GetWebHandler();
    }
}
