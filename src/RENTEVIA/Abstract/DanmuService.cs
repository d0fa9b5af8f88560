/*
 * Describes danmu views and services: a room list with an add-room command, rooms that pair a name
 * with a room session, a console service that hands out CEF request and load handlers, and windows
 * that carry a URL and a title.
 */
using System.Collections.Generic;
using System.Security.Authentication;
using System.Windows.Input;
using Calabash.UI.Common;
using RENTEVIA.Abstract.Browser.Handler;

namespace RENTEVIA.Abstract
{
    public interface IDanmu
    {
        IEnumerable<IDanmuRoom> RoomList { get; }

        ICommand AddRoom { get; }
    }

    public interface IDanmuRoom
    {
        string Name { get; }

        IRoomSession RoomSession { get; }
    }

    public interface IDanmuConsoleService
    {
        IRequestHandler GetWebHandler();
        ILoadHandler GetLoadHandler();
    }

    public interface IDanmuConsoleWindow
    {
        string Urll { get; set; }
    }

    public interface IDanmuWindow
    {
        string Url { get; set; }

        string Title { get; set; }
    }
}
