/*
 * Tells whether a platform property belongs to the room or to the anchor.
 */
namespace Calabash.Platform.Model
{
    public enum PropertyOwner
    {
        Room,
        Anchor
    }
}
