/*
 * Describes the Kuaishou stream code window, which holds a URL, and its service. The service
 * supplies browser handlers, fetches scene types as a name-to-number map for an app id and token,
 * and uploads a title, shop-live flag, scene type and image, taking the image either from a path
 * or from a stream whose file name defaults to default.png.
 */
using RENTEVIA.Abstract;
using System.Collections.Generic;
using Xilium.CefGlue;
using Calabash.UI.Common;
using RENTEVIA.Network;
using System.Net.Http;
using System.Web;
using System.IO;
using RENTEVIA.Abstract.Browser.Handler;
using System.Text.Json;
using System.Security.Cryptography;

namespace RENTEVIA.Abstract
{
    public interface IKuaishouStreamCode : IStreamCodeWindow, IWindowViewModel
    {
        string Url { get; set; }
    }

    public interface IKuaishouStreamCodeService : IStreamCodeService
    {
        IRequestHandler GetRequestHandler();
        ILoadHandler GetLoadHandler();

        Dictionary<string, int> GetSceneTypes(string appId, string token);

        void Upload(string appId, string token, string title, string isShopLive, int liveSceneType, string imagePath);

        void Upload(string appId, string token, string title, string isShopLive, int liveSceneType, Stream file, string fileName = "default.png");
    }
}
