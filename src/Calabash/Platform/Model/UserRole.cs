/*
 * Lists public room user roles, numbered zero to six in declared order.
 */
namespace Calabash.Platform.Model
{
    public enum UserRole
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
