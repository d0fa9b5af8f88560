namespace Calabash.Protocol.Daemon.Configures
{
    /// <summary>
    /// 配置类型
    /// </summary>
    public enum ConfigureType
    {
        /// <summary>
        /// 弹幕类型
        /// </summary>
        Danmu,
        /// <summary>
        /// 属性类型
        /// </summary>
        DisplayProperty,
        /// <summary>
        /// 协议类型
        /// </summary>
        ProtocolType
    }

    /// <summary>
    /// Kinds of protocol message; the numbers are implicit, so new kinds go at the end.
    /// </summary>
    public enum ProtocolType
    {
        /// <summary>
        /// 弹幕消息
        /// </summary>
        Danmu,
        /// <summary>
        /// 上报消息
        /// </summary>
        Report,
        /// <summary>
        /// 调试
        /// </summary>
        Debug,
        /// <summary>
        /// 属性值变更
        /// </summary>
        PropertyValueChanged,
        /// <summary>
        /// 礼物列表变更
        /// </summary>
        GiftListChanged
    }
}
