using System.Collections.Generic;

namespace RENTEVIA.Abstract
{
    /// <summary>
    /// One method per tracked event; amounts such as buyValue are passed as strings, and no method
    /// returns a result.
    /// </summary>
    public interface IReportServiceForSH
    {
        /// <summary>
        /// 用户打开应用时调用
        /// </summary>
        void User_SignIn();

        /// <summary>
        /// 用户完成登录时
        /// </summary>
        void User_LogIn();

        /// <summary>
        /// 用户完成购买时
        /// </summary>
        /// <param name="buyOrderNumber">订单编号</param>
        /// <param name="buyType">购买类型</param>
        /// <param name="buyValue">购买金额</param>
        void User_Buy(string buyOrderNumber, string buyType, string buyValue);

        /// <summary>
        /// 程序正常运行作为心跳保持
        /// </summary>
        void User_Alive();

        /// <summary>
        /// 渠道开启
        /// </summary>
        void Channel_StartUp();

        /// <summary>
        /// 脏窗口弹出统计
        /// </summary>
        /// <param name="imageId"></param>
        void Channel_DirtyWindowShow(string imageId);

        /// <summary>
        /// 脏窗口点击统计
        /// </summary>
        /// <param name="imageId"></param>
        void Channel_DirtyWindowClick(string imageId);

        /// <summary>
        /// 推流码点击数
        /// </summary>
        /// <param name="platform">平台</param>
        void StreamCode_Click(string platform);

        /// <summary>
        /// 推流码获取成功数
        /// </summary>
        /// <param name="platform">平台</param>
        /// <param name="liveUrl">直播连接</param>
        void StreamCode_GetSuccess(string platform, string liveUrl);

        /// <summary>
        /// 直播间推流
        /// </summary>
        /// <param name="platform">平台</param>
        /// <param name="roomUrl">直播间地址</param>
        /// <param name="roomId">直播间Id</param>
        /// <param name="roomType">直播间类型</param>
        void StreamCode_StartPush(string platform, string roomUrl, string roomId, string roomType);

        /// <summary>
        /// 弹幕神器点击
        /// </summary>
        void Danmu_Click(string platform);

        /// <summary>
        /// 弹幕神器成功数
        /// </summary>
        void Danmu_GetSuccess(string platform);

        /// <summary>
        /// 打开大象
        /// </summary>
        void OpenOBS_Click();

        /// <summary>
        /// 淘宝直播HD点击
        /// </summary>
        void TaobaoHD_Click();

        /// <summary>
        /// 淘宝回放点击
        /// </summary>
        void TaobaoReplay_Click();

        /// <summary>
        /// 淘宝回放成功数
        /// </summary>
        void TaobaoReplay_Success();

        /// <summary>
        /// 淘宝多开点击
        /// </summary>
        void TaobaoMultiOpen_Click();

        /// <summary>
        /// 房间美化点击
        /// </summary>
        void RoomBeautify_Click();

        /// <summary>
        /// 房间美化成功数
        /// </summary>
        void RoomBeautify_Success();

        /// <summary>
        /// 多平台直播间添加视频
        /// </summary>
        void MultiPush_AddRoomClick();

        /// <summary>
        /// 多平台直播间添加成功
        /// </summary>
        /// <param name="liveUrl">直播连接</param>
        void MultiPush_AddRoomSuccess(string liveUrl);

        /// <summary>
        /// 多平台直播点击
        /// </summary>
        void MultiPush_Click();

        /// <summary>
        /// 多平台直播开启
        /// </summary>
        /// <param name="platforms">平台列表</param>
        void MultiPush_Start(List<string> platforms);

        /// <summary>
        /// 功能在线说明打开次数
        /// </summary>
        /// <param name="pageName"></param>
        void HowToUse_Click(string pageName);

        /// <summary>
        /// 点击观看视频教程数
        /// </summary>
        /// <param name="pageName"></param>
        void GuideVideo_Click(string pageName);

        /// <summary>
        /// 点击视频教程添加视频
        /// </summary>
        void AddVideo_Click();
        /// <summary>
        /// 点击视频教程添加视频成功数
        /// </summary>
        void AddVideo_Success();
    }
}
