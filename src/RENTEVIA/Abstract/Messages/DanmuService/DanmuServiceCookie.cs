/*
 * Plain data holders: a cookie name-to-value map, an empty refresh class and a login nickname.
 */
using System.Collections.Generic;
using System.Dynamic;

namespace RENTEVIA.Abstract.Messages.DanmuService
{
    public class DanmuServiceCookie
    {
        public Dictionary<string,string> cookies;
    }

    public class TaobaoDanmuConsoleRefresh
    {

    }

    public class DanmuLoginInfo
    {
        public string NickName;
    }
}
