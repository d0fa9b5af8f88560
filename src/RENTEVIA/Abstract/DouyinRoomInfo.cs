/*
 * A mutable bag of room data with public setters and no logic: a status code and prompt text, a
 * list of System.Net cookies, room and category ids, stream and share addresses, and the owning
 * user. Unset members stay null or 0.
 */
using System.Collections.Generic;
using System.Net;

namespace RENTEVIA.Abstract
{
    public class DouyinRoomInfo
    {
        public int StatusCode { get; set; }
        public string Prompts { get; set; }
        public List<Cookie> CookieList { get; set; }
        public string RoomID { get; set; }
        public string RoomTitle { get; set; }
        public string MainCategoryID { get; set; }
        public string SubCategoryID { get; set; }
        public int Delay { get; set; }
        public int GetMode { get; set; }
        public string LiveUrl { get; set; }
        public string LiveCode { get; set; }
        public string StreamID { get; set; }
        public string ShareUrl { get; set; }
        public string UserID { get; set; }
        public string UserNickName { get; set; }

    }
}
