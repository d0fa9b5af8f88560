/*
 * Lists the roles a room user can hold, numbered zero to six in declared order.
 */
namespace Calabash.DanmuMessage.Model
{
    enum UserRole
    {
        主播,
        观众,
        房管,
        超管,
        特殊,
        其他,
        nornelio
    }
}
