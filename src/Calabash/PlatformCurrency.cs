namespace Calabash
{
    /// <summary>
    /// The currency a platform's amounts are given in.
    /// </summary>
    public enum PlatformCurrency
    {
        None,
        CNY,
        Coin
    }
}
