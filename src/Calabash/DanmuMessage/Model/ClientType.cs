/*
 * Numbers client kinds, with PC values in the tens and mobile values in the twenties.
 */
namespace Calabash.DanmuMessage.Model
{
    enum ClientType
    {
        PCWeb = 10,
        PCClient = 11,
        Mobile = 20,
        Android = 21,
        IOS = 22
    }
}
