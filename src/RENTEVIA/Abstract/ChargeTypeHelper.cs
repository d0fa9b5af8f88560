using System.Collections.Generic;

namespace RENTEVIA.Abstract
{
    /// <summary>
    /// 充值类型枚举
    /// </summary>
    public enum ChargeType
    {
        MultiPush,
        Taobao,
        Douyin,
    }

    /// <summary>
    /// 类型helper
    /// </summary>
    public interface IChargeTypeHelper
    {
        /// <summary>
        /// 充值字典
        /// </summary>
        IReadOnlyDictionary<ChargeType, string> ChargeTypeDic { get; }
    }
}
