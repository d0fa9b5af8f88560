/*
 * Holds VIP authority flags per key, and answers single-key lookups, a full dictionary and a
 * separate function-authority check.
 */
using System.Collections.Generic;
using RENTEVIA.Abstract.AuthorityModel;

namespace RENTEVIA.Abstract
{
    public interface IAuthority
    {
        void SetVipAuthority(Dictionary<AuthorityKeys, bool> dic);

        bool GetTheAuthorityByKey(AuthorityKeys key);

        Dictionary<AuthorityKeys, bool> GetAllAuthorities();

        bool GetFunctionAuthorityByKey(AuthorityKeys key);
    }
}
