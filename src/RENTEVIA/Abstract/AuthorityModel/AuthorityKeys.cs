namespace RENTEVIA.Abstract.AuthorityModel
{
    /// <summary>
    /// Every member has an explicit number, so reordering members keeps their values.
    /// </summary>
    public enum AuthorityKeys
    {
        TaobaoStreamCode = 0,  //淘宝推流码
        TaobaoReplay = 1, //淘宝回放
        TaobaoHdClient = 2, //淘宝高清
        DouyinStreamCode = 3, //抖音推流码
        KuaishouStreamCode = 4, //快手推流码
        TaobaoMultiOpen = 5, //淘宝多开
        OBSOpen = 6, //OBSOpen
        TaobaoDanmu = 7, //淘宝弹幕
        DouyinDanmu = 8, //抖音弹幕
        KuaishouDanmu = 9, //快手弹幕
        JingdongDanmu = 10, //京东弹幕
        PingduoduoDanmu = 11, //拼多多弹幕
        MyData = 12, //数据中心
        Multipush = 13, //多推
        DouyinRecord = 14,//抖音录制
        TaobaoRecord = 15 //淘宝录制
    }
}
