namespace RENTEVIA.Abstract.AuthorityModel.Message
{
    /// <summary>
    /// One entitlement key changed to Value.
    /// </summary>
    public class AuthorityUpdate
    {
        public AuthorityUpdate(AuthorityKeys key, bool value)
        {
            Key = key;
            Value = value;
        }

        public AuthorityKeys Key { get; }
        public bool Value { get; }
    }

    /// <summary>
    /// Asks for the entitlements to be fetched again, e.g. after a purchase.
    /// </summary>
    public class RefreshAuthority
    {
    }
}
