/*
 * Names the five image formats available to platform models.
 */
namespace Calabash.Platform.Model
{
    public enum ImageType
    {
        JPG,
        PNG,
        GIF,
        ICO,
        SVG
    }
}
