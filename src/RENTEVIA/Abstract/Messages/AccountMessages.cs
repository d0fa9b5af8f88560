namespace RENTEVIA.Abstract.Messages
{
    /// <summary>
    /// The user is not (or no longer) signed in: the sign-in page is to be shown again.
    /// </summary>
    public class NeedLogin
    {
    }

    /// <summary>
    /// A feature needs a purchase: opens the charge window.
    /// </summary>
    public class GoToCharge
    {
    }

    /// <summary>
    /// The charge page reported a completed purchase.
    /// </summary>
    public class ChargeGoodsSuccess
    {
    }

    /// <summary>
    /// The VIP entries have been read from a new entitlement list.
    /// </summary>
    public class CheckVipInfoAfterLogin
    {
    }
}
