/*
 * Implements the Kuaishou side of the stream-code feature. It hands out the injected request and
 * load handlers and queries the platform's open API for live scene types. It also uploads a title
 * and cover to get a push URL. Upload returns nothing: a successful push URL is split into server
 * and stream name and published on the message bus. Any non-zero result code is turned into text
 * by BizResultHandler and published as a KuaishouErrorInfo. A login flag, set by a bus
 * subscription made in the constructor, decides whether OpenStreamCodeWindow shows the stream-code
 * window or a login tip.
 */
using System;
using System.Net.Http;
using System.Windows;
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using LiveTool.Interface;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RENTEVIA.Services
{
    [Inject(LifetimeType.Singleton)]
    internal class KuaishouStreamCodeService : IKuaishouStreamCodeService
    {
        private readonly ILiveModule liveModule;
        private readonly ILogger logger;
        private readonly IMessageBus messageBus;
        private IRequestHandler requestHandler;
        private ILoadHandler loadHandler;
        /// <summary>
        /// Starts false and is set to true only by the UserLoginSuccess subscription; nothing in
        /// this class resets it, so once a login is seen the window stays reachable.
        /// </summary>
        private bool isUserLogin;

        public MultiPushPlatForm PlatForm => MultiPushPlatForm.KuaiShou;

        public KuaishouStreamCodeService(ILiveModule liveModule, ILoggerProvider loggerProvider, IMessageBus messageBus, IKuaishouStreamCodeRequestHandler handler, IKuaishouStreamCodeLoadHandler loadHandler)
        {
            this.liveModule = liveModule;
            logger = loggerProvider.GetLogger("KuaishouStreamCodeService");
            this.messageBus = messageBus;
            requestHandler = handler;
            this.loadHandler = loadHandler;

            // Subscribing here, before any window can be opened, lets a later login flip
            // isUserLogin; the second argument is passed to the bus as given.
            this.messageBus.Subscre<UserLoginSuccess>(e => { isUserLogin = true; }, 9999);
        }

        public IRequestHandler GetRequestHandler() => requestHandler;

        public ILoadHandler GetLoadHandler() => loadHandler;


        /// <summary>
        /// Builds a name-to-id map from every array under content.games, keeping only the first id
        /// seen for a name that appears in more than one group. For example, games
        /// {"a":[{id:1,name:"X"}],"b":[{id:2,name:"X"},{id:3,name:"Y"}]} yields {X:1, Y:3}. On a
        /// non-zero result it publishes a KuaishouErrorInfo and returns the empty dictionary.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, int> GetSceneTypes(string appId, string token)
        {
            var keyValues = new System.Collections.Generic.Dictionary<string, int>();
            using (var client = new HttpClient())
            {
                // 关于scene
                var sceneUrl = $"https://open.kuaishou.com/openapi/kwaiUser/live/scene?app_id={appId}&access_token={token}";
                // Blocks the calling thread on Result until the response arrives; a transport
                // failure surfaces here as an exception to the caller rather than as a published
                // error.
                var sceneResponseMsg = client.GetAsync(sceneUrl).Result;
                var sceneResponseString = sceneResponseMsg.Content.ReadAsStringAsync().Result;
                var json = JsonConvert.DeserializeObject<JObject>(sceneResponseString);
                // Only a result of 0 counts as success, and msg is null in that case.
                if (BizResultHandler(json, out string msg))
                {
                    var content = json.GetValue("content") as JObject;
                    var games = content.GetValue("games") as JObject;
                    foreach (var item in games)
                    {
                        foreach (var obj in item.Value as JArray)
                        {
                            var id = (obj as JObject).GetValue("id").Value<int>();
                            var name = (obj as JObject).GetValue("name").Value<string>();
                            // Dictionary.Add throws on a repeated key, so a name already seen in
                            // an earlier group is skipped.
                            if (!keyValues.ContainsKey(name))
                            {
                                keyValues.Add(name, id);
                            }
                        }

                    }
                }
                else
                {
                    // 主动发消息
                    messageBus.Publish(new KuaishouErrorInfo(msg));
                }
            }

            return keyValues;
        }


        /// <summary>
        /// 业务错误处理。
        /// </summary>
        /// <returns>返回是否成功。</returns>
        private bool BizResultHandler(JObject data, out string errorMsg)
        {
            errorMsg = null;
            var code = data.GetValue("result").Value<int>();
            if (code == 0)
            {
                return true;
            }

            string desc;
            // 错误编码参考https://open.kuaishou.com/ullink/pcenter/openApiMiniFile/
            switch (code)
            {
                case 200100:
                    desc = "app_id错误";
                    break;
                case 200102:
                    desc = "授权失败";
                    break;
                case 400001:
                    desc = "参数错误";
                    break;
                case 400002:
                    desc = "api限速";
                    break;
                case 400003:
                    desc = "server错误";
                    break;
                case 400005:
                    desc = "流名不存在";
                    break;
                case 400006:
                    desc = "没有直播权限";
                    break;
                case 400008:
                    desc = "无电商直播权限";
                    break;
                case 400009:
                    desc = "非法流名";
                    break;
                case 400013:
                    desc = "越权访问直播";
                    break;
                case 400014:
                    desc = "非法的封面文件";
                    break;
                // Codes not listed above still produce a message, so on failure errorMsg is never
                // null.
                default:
                    desc = $"错误编号：{code}";
                    break;
            }

            errorMsg = desc;

            return false;
        }

        /// <param name="title">直播标题：直播标题长度建议在4-16之间，不能使用英文，不能含有表情，不能含有"“‘·*^&，如果有敏感词汇请联系您的BD确认是否允许使用。</param>
        /// <param name="isShopLive">是否购物直播：0 普通直播(默认)；1电商直播</param>
        /// <param name="liveSceneType">setLiveSessionType收获当前选择的直播场景，值为setLiveTypes返回的games下的任意一个属性值</param>
        /// <param name="imagePath">封面图片:775*430，jpg/jpeg格式：图片大小不能超过2M</param>
        public void Upload(string appId, string token, string title, string isShopLive, int liveSceneType, string imagePath)
        {
            using (var client = new HttpClient())
            {
                // The file must stay open until the POST completes, because StreamContent reads it
                // while sending; the using closes it after the response has been read.
                using (var fileStream = new System.IO.FileStream(imagePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    var url = $"https://open.kuaishou.com/openapi/kwaiUser/live/pushUrls";
                    var formData = new MultipartFormDataContent();
                    formData.Add(new StringContent(appId), "app_id");
                    formData.Add(new StringContent(token), "access_token");
                    formData.Add(new StringContent("dormelordianshang"), "bizId");
                    // The length cast to int is passed as StreamContent's buffer size, not as a
                    // size limit; the file part is named after the last segment of the path.
                    formData.Add(new StreamContent(fileStream, (int)fileStream.Length), "file", System.IO.Path.GetFileName(imagePath));
                    formData.Add(new StringContent(title), "caption");
                    // isShopLive is sent as the raw string, so callers pass the text 0 or 1
                    // described above.
                    formData.Add(new StringContent(isShopLive), "shopLive");
                    formData.Add(new StringContent(liveSceneType.ToString()), "liveSceneType");
                    var responseMsg = client.PostAsync(url, formData).Result;
                    var pushRet = responseMsg.Content.ReadAsStringAsync().Result;

                    var jObject = JsonConvert.DeserializeObject<JObject>(pushRet);
                    Console.WriteLine(jObject.ToString());
                    if (BizResultHandler(jObject, out string message))
                    {
                        var content = jObject.GetValue("content") as JObject;

                        var pushUrl = content.GetValue("pushUrl").Value<string>();
                        var index = pushUrl.LastIndexOf('/');
                        // index > 0 skips a URL with no slash or whose only slash is its first
                        // character; in that case nothing is published at all, neither a code nor
                        // an error.
                        if (index > 0)
                        {
                            var server = pushUrl.Substring(0, index);
                            // Everything after the last slash, which is empty if the URL ends with
                            // one.
                            var streamName = pushUrl.Substring(index + 1);

                            messageBus.Publish(new KuaishouStreamLiveCode(server, streamName));
                        }
                    }
                    else
                    {
                        // 主动发消息
                        messageBus.Publish(new KuaishouErrorInfo(message));
                    }
                }
            }
        }

        /// <param name="title">长度建议在4-16之间，不能使用英文，不能含有表情，不能含有"“‘·*^&，如果有敏感词汇请联系您的BD确认是否允许使用。</param>
        /// <param name="isShopLive">是否购物直播：0 普通直播(默认)；1电商直播</param>
        /// <param name="liveSceneType">setLiveSessionType收获当前选择的直播场景，值为setLiveTypes返回的games下的任意一个属性值</param>
        /// <param name="file">775*430，jpg/jpeg格式：图片大小不能超过2M</param>
        public void Upload(string appId, string token, string title, string isShopLive, int liveSceneType, System.IO.Stream file, string fileName = "default.png")
        {
            using (var client = new HttpClient())
            {
                var url = $"https://open.kuaishou.com/openapi/kwaiUser/live/pushUrls";
                var formData = new MultipartFormDataContent();
                formData.Add(new StringContent(appId), "app_id");
                formData.Add(new StringContent(token), "access_token");
                formData.Add(new StringContent("dormelordianshang"), "bizId");
                formData.Add(new StreamContent(file, (int)file.Length), "file", fileName);
                formData.Add(new StringContent(title), "caption");
                formData.Add(new StringContent(isShopLive), "shopLive");
                formData.Add(new StringContent(liveSceneType.ToString()), "liveSceneType");
                var responseMsg = client.PostAsync(url, formData).Result;
                var pushRet = responseMsg.Content.ReadAsStringAsync().Result;
                var jObject = JsonConvert.DeserializeObject<JObject>(pushRet);
                Console.WriteLine(jObject.ToString());
                if (this.BizResultHandler(jObject, out string message))
                {
                    var content = jObject.GetValue("content") as JObject;

                    var pushUrl = content.GetValue("pushUrl").Value<string>();
                    var index = pushUrl.LastIndexOf('/');
                    if (index > 0)
                    {
                        var server = pushUrl.Substring(0, index);
                        var streamName = pushUrl.Substring(index + 1);

                        messageBus.Publish(new KuaishouStreamLiveCode(server, streamName));
                    }
                }
                else
                {
                    // 主动发消息
                    messageBus.Publish(new KuaishouErrorInfo(message));
                }
            }
        }

        /// <summary>
        /// Before any UserLoginSuccess it shows a modal tip with the charge button hidden and
        /// returns. Otherwise it creates the stream-code window, copies AutoClose into its view
        /// model and sets the page address. It shows the window modally only when IsModal is true.
        /// A null config means no auto-close, the main window as owner and a non-modal show. Any
        /// exception is logged, not rethrown.
        /// </summary>
        public void OpenStreamCodeWindow(WindowStartConfig windowStartConfig)
        {
            try
            {
                if (!this.isUserLogin)
                {
                    var tipWindow = UIHelper.CreateWindow(this.liveModule, "charge/UnauthorizedTipWindow.xaml", "vm.assistant.rentevia.unauthorizedTip");
                    var unauthorizedTipContext = tipWindow.DataContext;
                    (unauthorizedTipContext as IUnauthorizedTip).Title = "通知";
                    (unauthorizedTipContext as IUnauthorizedTip).AuthVersion = "登陆用户";
                    (unauthorizedTipContext as IUnauthorizedTip).ChargeButtonVisibility = Visibility.Collapsed;
                    tipWindow.Owner = Application.Current?.MainWindow;
                    tipWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

                    tipWindow.ShowDialog();
                    return;
                }

                var win = UIHelper.CreateWindow(this.liveModule, "streamcode/kuaishouStreamCode.xaml", "vm.assistant.rentevia.kuaishouStreamCode");
                // The as-cast yields null if the data context is another type; the window is still
                // shown, just without these settings.
                var streamCode = win.DataContext as IKuaishouStreamCode;

                if (streamCode != null)
                {
                    streamCode.IsCompletedSuccessClose = windowStartConfig?.AutoClose ?? false;
                    streamCode.Url = $"http://taobao-assistant.dormelor.com/kuaishou/Account";
                }

                // Falls back to the application's main window when no owner is configured.
                win.Owner = windowStartConfig?.OwnerWindow ?? Application.Current.MainWindow;
                win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                if (windowStartConfig?.IsModal == true)
                {
                    win.ShowDialog();
                }
                else
                {
                    win.Show();
                }
            }
            catch (Exception ex)
            {
                logger.Error($"OpenStreamCodeWindow: {ex}");
            }
        }
    }
}
