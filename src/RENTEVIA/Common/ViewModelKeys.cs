namespace RENTEVIA.Common
{
    /// <summary>
    /// Every key starts with vm.assistant.rentevia., but a value is not always the member name in lower
    /// case (LiveRoomBeauty maps to liveroomimprovement), so use the constant rather than building
    /// the string.
    /// </summary>
    public static class ViewModelKeys
    {
        /// <summary>
        /// 任务栏
        /// </summary>
        public const string NotifyIcon = "vm.assistant.rentevia.notifyicon";

        /// <summary>
        /// 主界面
        /// </summary>
        public const string MainWindow = "vm.assistant.rentevia.mainwindow";

        /// <summary>
        /// 登录
        /// </summary>
        public const string Login = "vm.assistant.rentevia.login";

        /// <summary>
        /// 关闭主界面提示
        /// </summary>
        public const string CloseMainWindowQuestion = "vm.assistant.rentevia.closemainwindow";

        /// <summary>
        /// 中控界面
        /// </summary>
        public const string LiveControllerPanel = "vm.assistant.rentevia.livecontrollerpanel";

        /// <summary>
        /// 多推模块
        /// </summary>
        public const string MultiPushPro = "vm.assistant.rentevia.multiPushPro";

        /// <summary>
        /// 多推模块：码流编辑
        /// </summary>
        public const string MultiPushCodeEdit = "vm.assistant.rentevia.multiPushCodeEdit";

        /// <summary>
        /// 多推模块：平台编辑
        /// </summary>
        public const string MultiPushPlatformEdit = "vm.assistant.rentevia.multiPushPlatformEdit";

        /// <summary>
        /// 多推模块：平台选择
        /// </summary>
        public const string MultiPushPlatformSelect = "vm.assistant.rentevia.multiPushPlatformSelect";

        /// <summary>
        /// 淘宝弹幕窗口
        /// </summary>
        public const string TaobaoDanmu = "vm.assistant.rentevia.taobabodanmu";

        /// <summary>
        /// 抖音弹幕窗口
        /// </summary>
        public const string DouyinDanmu = "vm.assistant.rentevia.douyindanmu";

        /// <summary>
        /// 拼多多弹幕窗口
        /// </summary>
        public const string PindduoduodDanmu = "vm.assistant.rentevia.pindduoduoddanmu";

        /// <summary>
        /// 快手弹幕窗口
        /// </summary>
        public const string KuaishouDanmu = "vm.assistant.rentevia.kuaishoudanmu";


        /// <summary>
        /// 京东弹幕窗口
        /// </summary>
        public const string JingdongDanmu = "vm.assistant.rentevia.jingdongdanmu";

        /// <summary>
        /// 断开推流码确认窗口
        /// </summary>
        public const string DisconnectConfirmWindow = "vm.assistant.rentevia.disconnectconfirmwindow";

        /// <summary>
        /// 弹幕窗口
        /// </summary>
        public const string DanmuWindow = "vm.assistant.rentevia.danmuwindow";
        /// <summary>
        /// 弹幕控制台窗口
        /// </summary>
        public const string DanmuConsoleWindow = "vm.assistant.rentevia.taobaoDanmuConsoleWindow";

        /// <summary>
        /// 弹幕平台选择窗口
        /// </summary>
        public const string DanmuPlatformSelect = "vm.assistant.rentevia.danmuplatformselectWindow";

        /// <summary>
        /// 充值窗口
        /// </summary>
        public const string Charge = "vm.assistant.rentevia.charge";

        /// <summary>
        /// 未授权窗口
        /// </summary>
        public const string UnauthorizedTip = "vm.assistant.rentevia.unauthorizedTip";

        /// <summary>
        /// 推流码平台选择窗口
        /// </summary>
        public const string StreamCodePlatformSelector = "vm.assistant.rentevia.streamCodePlatformSelector";

        /// <summary>
        /// 淘宝推流码窗口
        /// </summary>
        public const string TaobaoStreamCode = "vm.assistant.rentevia.taobaoStreamCode";

        /// <summary>
        /// 淘宝推流码控制台窗口
        /// </summary>
        public const string TaobaoStreamCodeConsole = "vm.assistant.rentevia.taobaoStreamCodeConsole";

        /// <summary>
        /// 快手推流码控制台窗口
        /// </summary>
        public const string KuaishouStreamCode = "vm.assistant.rentevia.kuaishouStreamCode";

        /// <summary>
        /// 抖音推流码控制台窗口
        /// </summary>
        public const string DouyinStreamCode = "vm.assistant.rentevia.douyinStreamCode";

        /// <summary>
        /// 直播间美化窗口
        /// </summary>
        public const string LiveRoomBeauty = "vm.assistant.rentevia.liveroomimprovement";

        /// <summary>
        /// 淘宝视频下载工具窗口（去水印、画中画）
        /// </summary>
        public const string TaobaoVideoDownload = "vm.assistant.rentevia.taobaovideodownload";

        /// <summary>
        /// 快手登录窗口
        /// </summary>
        public const string KuaishouRecordLogin = "vm.assistant.rentevia.kuaishouloginwindow";

        /// <summary>
        /// 录制管理
        /// </summary>
        public const string RecordManager = "vm.assistant.rentevia.recordmanager";

        /// <summary>
        /// 录制开始选择
        /// </summary>
        public const string RecordStartDialog = "vm.assistant.rentevia.recordstartdialog";

        /// <summary>
        /// 录制删除提示
        /// </summary>
        public const string RecordRemoveDialog = "vm.assistant.rentevia.recordremovedialog";
    }
}
