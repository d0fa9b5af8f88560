/*
 * The contract of a console window, holding only a settable Url string.
 */
using Calabash.UI.Common;

namespace RENTEVIA.Abstract
{
    /// <summary>
    /// 淘宝推流码控制台窗口接口
    /// </summary>
    public interface ITaobaoStreamCodeConsole
    {
        string Url { get; set; }
    }
}
