/*
 * The push platforms. None is -1 so that it differs from Other, which is 0 and therefore the
 * default value.
 */
namespace RENTEVIA.Abstract
{
    public enum MultiPushPlatForm
    {
        None = -1,
        Other = 0,
        DouYin = 1,
        TaoBao = 2,
        KuaiShou = 3,
        JingDong = 4,
        PinDuoDuo = 5,
    }
}
