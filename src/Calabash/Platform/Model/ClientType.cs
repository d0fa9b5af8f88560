/*
 * Numbers public client kinds, with PC values in the tens and mobile values in the twenties.
 */
namespace Calabash.Platform.Model
{
    public enum ClientType
    {
        PCWeb = 10,
        PCClient = 11,
        Mobile = 20,
        Android = 21,
        IOS = 22
    }
}
