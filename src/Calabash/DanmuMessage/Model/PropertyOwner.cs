/*
 * Says whether a property belongs to the room or to the anchor.
 */
namespace Calabash.DanmuMessage.Model
{
    enum PropertyOwner
    {
        Room,
        Anchor
    }
}
