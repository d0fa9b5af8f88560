using System.Collections.Generic;
using System.Linq;
using Calabash.Common;
using LiveTool.Interface;
using LiveTool.Interface.Configure;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.AuthorityModel;
using RENTEVIA.Services;
using RENTEVIA.UI.ViewModels;
using Xunit;

namespace RENTEVIA.Tests
{
    /// <summary>
    /// Main window area: the close choice, the toolbox entries and the update settings.
    /// </summary>
    public class MainWindowTests
    {
        /// <summary>
        /// The ids the ToolBoxCommandService.ExecuteCommand switch handles.
        /// </summary>
        static readonly string[] ToolBoxIds =
        {
            "LiveCode", "Danmu", "OpenDyDanmuManager", "OpenTbDanmuManager", "OpenKuaishouDanmuManager", "OpenPddDanmuManager",
            "OpenJdDanmuManager", "OpenObs", "LiveRoomBeauty", "Videodownload", "LiveRecord", "HdTaobao",
        };

        [Fact]
        public void CloseChoiceIsOfferedRememberedAndReadBackByANewHelper()
        {
            using var first = new HostFixture();
            var actions = first.Resolve<ClosedMainWindowActionHelper>().Actions;
            Assert.Equal(new[] { ClosedMainWindowAction.MinimizeToTray, ClosedMainWindowAction.ExitApplication }, actions.Keys.OrderBy(k => k));
            Assert.All(actions.Values, text => Assert.False(string.IsNullOrEmpty(text)));

            var helper = first.Resolve<IClosedWindowConfigHelper>();
            Assert.Equal(ClosedMainWindowAction.None, helper.Current);
            helper.SetValue(ClosedMainWindowAction.ExitApplication);

            // A new start on the same app-data folder reads the stored choice.
            using var second = new HostFixture(first.AppDataPath);
            Assert.Equal(ClosedMainWindowAction.ExitApplication, second.Resolve<IClosedWindowConfigHelper>().Current);
        }

        [Fact]
        public void MoreToolHoldsOneEntryWithTextPerToolBoxId()
        {
            using var host = new HostFixture();
            var tools = host.Resolve<IMoreTool>().ToList();

            Assert.Equal(ToolBoxIds.OrderBy(id => id), tools.Select(t => t.SourceId).OrderBy(id => id));
            Assert.All(tools, t => Assert.False(string.IsNullOrEmpty(t.Text)));
            Assert.Equal(tools.OrderBy(t => t.Order), tools);

            // Settings without the toolbox section give an empty toolbox.
            Assert.Empty(new MoreTool(new Microsoft.Extensions.Configuration.ConfigurationBuilder().Build()));
        }

        [Fact]
        public void UnknownToolBoxIdDoesNothing()
        {
            using var host = new HostFixture();
            var authority = new RecordingAuthority();
            var hdClient = new RecordingHdClient();
            var service = new ToolBoxCommandService(null, null, null, hdClient, authority, host.Resolve<IMessageBus>());

            service.ExecuteCommand("NoSuchTool");

            Assert.Empty(authority.Asked);
            Assert.False(hdClient.Opened);
        }

        [Fact]
        public void UpdateConfigureBindsTheShippedUpdateSettings()
        {
            using var host = new HostFixture();
            var update = host.Resolve<IUpdateConfigure>();
            var section = host.Configuration.GetSection("App:Update");

            Assert.Equal(section["updateUrl"], update.Url);
            Assert.Equal(section["loggerUrl"], update.LoggerUrl);
            Assert.Equal(int.Parse(section["window:width"]), update.LoggerWindowSize.Width);
            Assert.Equal(int.Parse(section["window:height"]), update.LoggerWindowSize.Height);
            Assert.False(string.IsNullOrEmpty(update.Url));
        }

        class RecordingAuthority : IAuthority
        {
            public List<AuthorityKeys> Asked { get; } = new List<AuthorityKeys>();

            public bool GetFunctionAuthorityByKey(AuthorityKeys key)
            {
                Asked.Add(key);
                return false;
            }

            public bool GetTheAuthorityByKey(AuthorityKeys key) => GetFunctionAuthorityByKey(key);

            public Dictionary<AuthorityKeys, bool> GetAllAuthorities() => new Dictionary<AuthorityKeys, bool>();

            public void SetVipAuthority(Dictionary<AuthorityKeys, bool> dic)
            {
            }
        }

        class RecordingHdClient : ITaobaoHdClientService
        {
            public bool Opened { get; private set; }

            public bool IsServiceStarted { get; set; }

            public void Start()
            {
            }

            public bool OpenHdClient() => Opened = true;

            public void Stop()
            {
            }
        }
    }
}
