/*
 * Maps a charge type to its display text.
 */
namespace RENTEVIA.Abstract
{
    public interface IChargeTypeProvider
    {
        string GetTypeText(ChargeType platform);
    }
}
