/*
 * VIP categories numbered by position from 0: Taobao, Douyin, MultiPush, Temp.
 */
using RENTEVIA.Abstract;

namespace RENTEVIA.Services
{
    public enum VipKeys
    {
        Taobao,
        Douyin,
        MultiPush,
        Temp
    }
}
