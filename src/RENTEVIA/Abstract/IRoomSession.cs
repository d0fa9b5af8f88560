using System.Windows;
using Calabash.UI.Danmu;

namespace RENTEVIA.Abstract
{
    /// <summary>
    /// Links one room on one platform to its connection flag, order index and danmu window.
    /// </summary>
    public interface IRoomSession
    {
        /// <summary>
        /// Session ID
        /// </summary>
        string SessionId { get; set; }

        /// <summary>
        /// 是否连接直播间
        /// </summary>
        bool RoomConnected { get; set; }

        /// <summary>
        /// 顺序索引
        /// </summary>
        int RoomIndex { get; set; }

        /// <summary>
        /// 平台
        /// </summary>
        string PlatformId { get; set; }

        /// <summary>
        /// 房间
        /// </summary>
        string RoomId { get; set; }

        /// <summary>
        /// 弹幕窗口
        /// </summary>
        Window DanmuWindow { get; set; }

        /// <summary>
        /// 弹幕组件
        /// </summary>
        IDanmuComponent danmuComponent { get; set; }

        /// <summary>
        /// 更新直播间信息
        /// </summary>
        void UpdateRoomInfo();

        /// <summary>
        /// 打开弹幕窗口
        /// </summary>
        /// <param name="fatherWindow"></param>
        /// <param name="windowTitle"></param>
        void OpenDanmuWindow(Window fatherWindow, string windowTitle);
    }
}
