/*
 * Returns cached authority records as a list of network DTOs.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Windows.Threading;

namespace RENTEVIA.Abstract
{
    public interface IAuthorityCache
    {
        List<NetworkDTO.Authority> GetCacheData();
    }
}
