/*
 * Names the five image formats the danmu model can refer to.
 */
namespace Calabash.DanmuMessage.Model
{
    enum ImageType
    {
        JPG,
        PNG,
        GIF,
        ICO,
        SVG
    }
}
