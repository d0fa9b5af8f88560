using System.Collections.Generic;
using RENTEVIA.Abstract.NetworkDTO;

namespace RENTEVIA.Abstract.AuthorityModel.Message
{
    /// <summary>
    /// The user's entitlement list as the server returned it.
    /// </summary>
    public class AuthorityDataChanged
    {
        public AuthorityDataChanged(List<Authority> list)
        {
            List = list;
        }

        public List<Authority> List { get; }
    }
}
