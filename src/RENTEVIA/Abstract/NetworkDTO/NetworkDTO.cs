/*
 * Report category enums whose values go by position from 0; Taobao is 0 in each of them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENTEVIA.Abstract.NetworkDTO
{
    public enum DanmuType
    {
        Taobao,
        Douyin,
        Kuaishou,
        Pdd,
        Jd
    }

    public enum ReplayType
    {
        Taobao,
    }

    public enum StreamCodeType
    {
        Taobao,
        Douyin,
        Kuaishou,
    }
}
