using System;
using System.Threading;
using System.Threading.Tasks;
using Calabash.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using RENTEVIA.Abstract.NetworkDTO;

namespace RENTEVIA.Services
{
    /// <summary>
    /// 上报数据的服务,用于向上海服务器上报数据,维持活跃固定周期短连接使用
    /// 所有上报数据的接口都由本文件对外提供,将组包的逻辑放到本文件中
    /// </summary>
    [Inject(LifetimeType.Singleton, null)]
    class ReportService : IReportService
    {
        private readonly INetworkService _networkService;
        private readonly IVipService _vipService;
        private readonly ICalabashStorage _calabashStorage;
        private readonly IWorkDirectoryStorage _workDirectoryStorage;

        private readonly IMessageBus _messageBus;

        /// <summary>
        /// This is the gap between keep-alive reports: one every 60 minutes.
        /// </summary>
        private readonly TimeSpan intervalTime = TimeSpan.FromMinutes(60);

        private CancellationTokenSource cancellationTokenSource;

        private AliveData aliveData;

        private readonly string host = "http://report.stats.example:19863";

        private string version4Report;

        public ReportService(
            INetworkService networkService,
            IVipService vipService,
            ICalabashStorage calabashStorage,
            IWorkDirectoryStorage workDirectoryStorage,
            IMessageBus messageBus
        )
        {
            _networkService = networkService;
            _vipService = vipService;
            _calabashStorage = calabashStorage;
            _workDirectoryStorage = workDirectoryStorage;
            _messageBus = messageBus;

            // Priority 9999 is passed to the bus. Every successful login sends the login report
            // first and then calls Start, so each login launches its own keep-alive loop.
            _messageBus.Subscre<UserLoginSuccess>(msg =>
            {
                SendRENTEVIALoginUserInfo();
                Start();
            }, 9999);

            // The version must be computed before SendStartUp, because the startup report reads
            // version4Report.
            version4Report = getCurrentVersionString();

            // The install id is created before the startup report so that the first report already
            // carries it.
            CheckCalabashId();

            SendStartUp();
        }

        private void CheckCalabashId()
        {
            try
            {
                // A new GUID is stored only when no id exists, so the id stays the same across
                // runs. Any storage error is swallowed, and the id may then stay absent.
                if (!(_calabashStorage as ILocalStorage).GetValue("base", "info", out string _))
                {
                    // 空
                    var calabashId = Guid.NewGuid().ToString();
                    (_calabashStorage as ILocalStorage).SetValue("base", "info", calabashId);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 每隔固定时间向上海发送一次报活,根据任务结果,填充相关字段
        /// </summary>
        public void Start()
        {
            Task.Factory.StartNew(() =>
            {
                // The token source is created inside the task. Stop only cancels after the loop
                // has started, and each Start replaces the source that Stop will cancel.
                cancellationTokenSource = new CancellationTokenSource();
                while (!cancellationTokenSource.Token.IsCancellationRequested)
                {
                    // aliveData is assigned here for the first time. Every feature report that
                    // checks aliveData does nothing until this first pass has run after login.
                    aliveData = queryUserMsg();

                    _networkService.SendKeepAlive(aliveData);

                    // The loop sleeps for the full interval. Cancellation is only noticed when the
                    // thread wakes, up to 60 minutes later.
                    Thread.Sleep(intervalTime);
                }
            });
        }

        /// <summary>
        /// 查询客户端设置和用户信息
        /// 封装为上海服务器接收到的格式
        /// </summary>
        /// <returns></returns>
        private AliveData queryUserMsg()
        {
            var res = new AliveData();

            // 获取掌柜版本
            res.Version = version4Report;

            res.UserInfo = new UserInfos();

            // 首先进行客户端信息的查询
            UserInfo userInfo = _vipService.GetUserInfo();

            (_calabashStorage as ILocalStorage).GetValue("base", "info", out res.CalabashId);

            (_workDirectoryStorage as ILocalStorage).GetValue("Vendor", "Code", out res.Agent);
            res.UserInfo.Nickname = userInfo.NickName;
            res.UserInfo.UserId = userInfo.Id;
            res.UserInfo.PhoneNum = userInfo.Phone;

            /* vip 相关信息 */
            res.VipStatus = new VipStatus();

            // With ?. a missing VIP entry gives null, and null > 0 is false, so an absent
            // membership is reported as not VIP.
            res.VipStatus.TaobaoVip = _vipService.GetVipInfo("taobao")?.RemainDays > 0;
            res.VipStatus.DouyinVip = _vipService.GetVipInfo("douyin")?.RemainDays > 0;
            res.VipStatus.MultiPushVip = _vipService.GetVipInfo("multiPush")?.RemainDays > 0;
            // Reads the VIP info again through GetVipRight, so it can differ from the flags set
            // above if the data changes in between.
            res.ActualRight = GetVipRight();

            return res;
        }

        public void Stop()
        {
            cancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// 获取版本
        /// </summary>
        /// <returns></returns>
        private string getCurrentVersionString()
        {
            try
            {
                int major = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileVersionInfo.FileMajorPart;
                int minor = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileVersionInfo.FileMinorPart;
                int build = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileVersionInfo.FileBuildPart;

                var version = new Version(major, minor, build);
                // Versions at or below 2.0.1 are reported as 2.2.4. For example, a file version of
                // 1.0.0 becomes "2.2.4", while 2.0.2 is kept as "2.0.2".
                if (version <= new Version(2, 0, 1))
                {
                    //需求：版本号显示异常时，修改成2.2.4版本号
                    version = new Version(2, 2, 4);
                }

                // A three-part Version formats as "major.minor.build", for example "2.3.1".
                return version.ToString();
            }
            catch
            {
                // If the version cannot be read, every report carries a null version.
                return null;
            }
        }

        #region 上海悟空数据埋点

        /// <summary>
        /// 发送直播口令数据
        /// </summary>
        /// <param name="streamCodeType"></param>
        public void SendStreamCode(StreamCodeType streamCodeType)
        {
            // Reports are skipped until the first keep-alive has filled aliveData, because the id,
            // user and agent come from it.
            if (this.aliveData == null)
            {
                return;
            }

            var data = new StreamCodeData
            {
                Type = streamCodeType,
                CalabashId = this.aliveData.CalabashId,
                UserId = this.aliveData.UserInfo.UserId,
                Agent = this.aliveData.Agent,
                Version = version4Report
            };

            _networkService.SendStreamCode(data);
        }

        /// <summary>
        /// 发送直播链接数据
        /// </summary>
        public void SendLiveInfo(string url, string type_Channel, string type_Column)
        {
            // Reports are skipped until the first keep-alive has filled aliveData.
            if (this.aliveData == null)
            {
                return;
            }

            var data = new TaobaoInfoData
            {
                Url = url,
                LiveRoomTypeCode_Channel = type_Channel,
                LiveRoomTypeCode_Column = type_Column,
                CalabashId = this.aliveData.CalabashId,
                UserId = this.aliveData.UserInfo.UserId,
                Agent = this.aliveData.Agent,
                Version = version4Report
            };

            _networkService.SendTaobao_LiveInfo(data);
        }

        /// <summary>
        /// 发送直播链接+直播间id数据
        /// </summary>
        /// <param name="url"></param>
        /// <param name="type_Channel"></param>
        /// <param name="type_Column"></param>
        /// <param name="roomId"></param>
        public void SendLiveInfo(string url, string type_Channel, string type_Column, string roomId)
        {
            // Reports are skipped until the first keep-alive has filled aliveData. This overload
            // also sends the room id.
            if (this.aliveData == null)
            {
                return;
            }

            var data = new TaobaoInfoData
            {
                Url = url,
                LiveRoomTypeCode_Channel = type_Channel,
                LiveRoomTypeCode_Column = type_Column,
                CalabashId = this.aliveData.CalabashId,
                UserId = this.aliveData.UserInfo.UserId,
                Agent = this.aliveData.Agent,
                Version = version4Report,
                RoomId = roomId
            };

            _networkService.SendTaobao_LiveInfo(data);
        }

        /// <summary>
        /// 发送回放视频的下载质量评估数据
        /// </summary>
        /// <param name="replayType"></param>
        public void SendReplayDownload(ReplayType replayType)
        {
            if (this.aliveData == null)
            {
                return;
            }

            var data = new ReplayDownloadData
            {
                Type = replayType,
                CalabashId = this.aliveData.CalabashId,
                UserId = this.aliveData.UserInfo.UserId,
                Agent = this.aliveData.Agent,
                Version = version4Report
            };

            _networkService.SendReplayDownload(data);
        }

        /// <summary>
        /// 发送打开obs的数据
        /// </summary>
        public void SendOpenObs()
        {
            if (this.aliveData == null)
            {
                return;
            }

            var data = new OpenObsData
            {
                CalabashId = this.aliveData.CalabashId,
                UserId = this.aliveData.UserInfo.UserId,
                Agent = this.aliveData.Agent,
                Version = version4Report
            };

            _networkService.SendOpenObs(data);
        }

        /// <summary>
        /// 发送弹幕的数据
        /// </summary>
        public void SendTaobaoDanmu(DanmuType type)
        {
            if (this.aliveData == null)
            {
                return;
            }

            var data = new TaobaoDanmu
            {
                CalabashId = this.aliveData.CalabashId,
                UserId = this.aliveData.UserInfo.UserId,
                Agent = this.aliveData.Agent,
                Type = type,
                Version = version4Report
            };

            _networkService.SendTaobao_Danmu(data);
        }

        /// <summary>
        /// 发送弹幕的数据 + 房间号+是否连接
        /// </summary>
        /// <param name="type"></param>
        /// <param name="RoomId"></param>
        /// <param name="Connected"></param>
        public void SendTaobaoDanmu(DanmuType type, string RoomId, bool Connected)
        {
            // Reports are skipped until the first keep-alive has filled aliveData. This overload
            // adds the room id and connection state.
            if (this.aliveData == null)
            {
                return;
            }

            var data = new TaobaoDanmu
            {
                CalabashId = this.aliveData.CalabashId,
                UserId = this.aliveData.UserInfo.UserId,
                Agent = this.aliveData.Agent,
                Type = type,
                RoomId = RoomId,
                Connected = Connected,
                Version = version4Report
            };

            _networkService.SendTaobao_Danmu(data);
        }

        //上报appid信息
        public void SendAppUsedInfo(AppUsedData appUsedData)
        {
            if (this.aliveData == null)
            {
                return;
            }

            // The CPU and GPU details are collected again on every call, not cached.
            var data = new AppUsedInfo
            {
                CalabashId = this.aliveData.CalabashId,
                UserId = this.aliveData.UserInfo.UserId,
                Agent = this.aliveData.Agent,
                AppUsedData = appUsedData,
                Version = version4Report,
                UserCPUInfo = GetUserCpuInfo()
            };

            _networkService.SendAppUsedInfo(data);
        }

        private UserCPUInfo GetUserCpuInfo()
        {
            try
            {
                var mos = new System.Management.ManagementObjectSearcher("select * from Win32_VideoController");
                var gcs = new System.Collections.Generic.List<string>();
                // One name is collected for each video controller, so a machine with two GPUs
                // reports two entries.
                foreach (System.Management.ManagementObject mo in mos.Get())
                {
                    gcs.Add(mo["Name"].ToString());
                }

                // Only the first processor entry (index 0) is read; its values are taken as
                // representative of the CPU.
                var Key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\SYSTEM\CentralProcessor\0");

                // If any of these registry values is missing, ToString throws and the whole CPU
                // info becomes null. The usage report is still sent.
                string cpufreq = Key.GetValue("~MHz").ToString(),
                    cpuid = Key.GetValue("Identifier").ToString(),
                    cpuname = Key.GetValue("ProcessorNameString").ToString(),
                    cpuvendor = Key.GetValue("VendorIdentifier").ToString();

                return new UserCPUInfo
                {
                    freq = cpufreq,
                    tag = cpuid,
                    name = cpuname,
                    vendor = cpuvendor,
                    videocontrollers = gcs
                };
            }
            catch
            {
                return null;
            }
        }

        //按钮点击数据
        public void SendButtonClickInfo(string buttonName)
        {
            // Empty or null button names are dropped, as well as every click before the first
            // keep-alive.
            if (this.aliveData == null || string.IsNullOrEmpty(buttonName))
            {
                return;
            }

            var data = new ButtonClickInfo
            {
                CalabashId = this.aliveData.CalabashId,
                UserId = this.aliveData.UserInfo.UserId,
                Agent = this.aliveData.Agent,
                ButtonName = buttonName,
                Version = version4Report
            };

            _networkService.SendButtonClickInfo(data);
        }

        //图片下载数据
        public void SendImgDownloadInfo(string imgType)
        {
            // Empty image types are dropped, as well as every download before the first
            // keep-alive.
            if (this.aliveData == null || string.IsNullOrEmpty(imgType))
            {
                return;
            }

            var data = new ImgDownloadInfo
            {
                CalabashId = this.aliveData.CalabashId,
                UserId = this.aliveData.UserInfo.UserId,
                Agent = this.aliveData.Agent,
                ImgType = imgType,
                Version = version4Report
            };

            _networkService.SendImgDownloadInfo(data);
        }

        /// <summary>
        /// 打开高清的数据
        /// </summary>
        public void SendTaobaoHD()
        {
            if (this.aliveData == null)
            {
                return;
            }

            // The HD report reuses the OpenObsData shape; only the network call differs.
            var data = new OpenObsData
            {
                CalabashId = this.aliveData.CalabashId,
                UserId = this.aliveData.UserInfo.UserId,
                Agent = this.aliveData.Agent,
                Version = version4Report
            };

            _networkService.SendTaobaoHD(data);
        }

        public void SendDirtyWindow(string showOrClick, string imgType)
        {
            // The id and vendor code are read straight from storage, so this report is sent even
            // before login.
            string userId = string.Empty, calabashId, agent;
            (_calabashStorage as ILocalStorage).GetValue("base", "info", out calabashId);
            (_workDirectoryStorage as ILocalStorage).GetValue("Vendor", "Code", out agent);
            // The user id is filled only when a keep-alive has run and imgType is not empty.
            // Otherwise the report goes out with an empty user id.
            if (this.aliveData != null && !string.IsNullOrEmpty(imgType))
            {
                userId = this.aliveData.UserInfo.UserId;
            }

            var data = new DirtyWindowData
            {
                CalabashId = calabashId,
                UserId = userId,
                Agent = agent,
                Version = version4Report,
                ShowOrClick = showOrClick,
                ImgType = imgType
            };

            _networkService.SendDirtyWindow(data);
        }
        public void SendRENTEVIALoginUserInfo()
        {
            // This is called right after login, before any keep-alive, so it reads storage and
            // user info directly instead of aliveData.
            UserInfo userInfo = _vipService.GetUserInfo();
            (_calabashStorage as ILocalStorage).GetValue("base", "info", out string calabashId);
            (_workDirectoryStorage as ILocalStorage).GetValue("Vendor", "Code", out string agent);
            var data = new RENTEVIALoginUserInfo
            {
                CalabashId = calabashId,
                UserId = userInfo.Id,
                UserPhoneNo = userInfo.Phone,
                UserName = userInfo.NickName,
                Vendor = agent,
                IsFirstLogin = userInfo.IsFirsLogin,
                right = GetVipRight()
            };
            _networkService.SendRENTEVIALoginUserInfo(data);
        }

        /// <summary>
        /// 上报抖音实时信息
        /// </summary>
        /// <param name="liveInfoForSH_Douyin"></param>
        public void SendReportLiveInfoForSH_Douyin(LiveInfoForSH_Douyin liveInfoForSH_Douyin)
        {
            // The data is forwarded as given, without the aliveData check or any added ids.
            _networkService.SendReportLiveinfoForSH_Douyin(liveInfoForSH_Douyin);
        }

        /// <summary>
        /// 上报淘宝实时信息
        /// </summary>
        /// <param name="liveInfoForSH_Taobao"></param>
        public void SendReportLiveInfoForSH_Taobao(LiveInfoForSH_Taobao liveInfoForSH_Taobao)
        {
            _networkService.SendReportLiveinfoForSH_Taobao(liveInfoForSH_Taobao);
        }

        /// <summary>
        /// 上报快手实时信息
        /// </summary>
        /// <param name="liveInfoForSH_Kuaishou"></param>
        public void SendReportLiveInfoForSH_Kuaishou(LiveInfoForSH_Kuaishou liveInfoForSH_Kuaishou)
        {
            _networkService.SendReportLiveinfoForSH_Kuaishou(liveInfoForSH_Kuaishou);
        }

        /// <summary>
        /// The order of precedence is: trial first, then multiPush, then both platforms, then
        /// Taobao only, then Douyin only, and finally free.
        /// </summary>
        private Right GetVipRight()
        {
            string rightName = "";
            string expireTime = "";
            var taobaoVip = _vipService.GetVipInfo("taobao");
            var douyinVip = _vipService.GetVipInfo("douyin");
            var multiPushVip = _vipService.GetVipInfo("multiPush");
            // Taobao and Douyin info are dereferenced without a null check here, so GetVipInfo
            // must return non-null for those keys.
            bool taobaoVipAvailable = taobaoVip.RemainDays > 0;
            bool douyinVipAvailable = douyinVip.RemainDays > 0;
            bool multiPushVipAvailabe = multiPushVip?.RemainDays > 0;
            if (GetIfTry())
            {
                rightName = "try";
                // The trial right uses the multiPush expiry, because GetIfTry only returns true
                // when that entry exists and has not expired.
                expireTime = multiPushVip.ExpireTime.ToString();
            }
            else if (multiPushVipAvailabe)
            {
                rightName = "multiPush";
                expireTime = multiPushVip.ExpireTime.ToString();
            }
            else
            {
                if (taobaoVipAvailable && douyinVipAvailable)
                {
                    rightName = "Taobao&Douyin";
                    // When both are active, the expiry of the membership with more remaining days
                    // is used. On equal days the Douyin expiry is taken. For example, Taobao 30
                    // days and Douyin 10 days gives the Taobao expiry.
                    var lg = taobaoVip.RemainDays > douyinVip.RemainDays ? taobaoVip.ExpireTime.ToString() : douyinVip.ExpireTime.ToString();
                    expireTime = lg;
                }
                else if (taobaoVipAvailable)
                {
                    rightName = "onlyTaobao";
                    expireTime = taobaoVip.ExpireTime.ToString();
                }
                else if (douyinVipAvailable)
                {
                    rightName = "onlyDouyin";
                    expireTime = douyinVip.ExpireTime.ToString();
                }
                else
                {
                    rightName = "free";
                    // A free user reports an empty expiry rather than null.
                    expireTime = "";
                }
            }
            return new Right
            {
                rightName = rightName,
                expireTime = expireTime
            };
        }

        //试用期被购买
        private bool GetIfTry()
        {
            var multiPushVip = _vipService.GetVipInfo("multiPush");
            var chargeflags = _networkService.GetUserChargeFlags();
            // It counts as a trial only when none of the three charge flags is set and the
            // multiPush expiry is still later than the local clock.
            if (!chargeflags.Charge06 && !chargeflags.Charge08 && !chargeflags.Charge53 && multiPushVip.ExpireTime > DateTime.Now)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 发送启动数据
        /// </summary>
        public void SendStartUp()
        {
            (_calabashStorage as ILocalStorage).GetValue("base", "info", out string calabashId);
            (_workDirectoryStorage as ILocalStorage).GetValue("Vendor", "Code", out string agent);
            // The startup report has no user id, because it is sent from the constructor before
            // any login.
            var data = new StartUpData
            {
                CalabashId = calabashId,
                Version = version4Report,
                Agent = agent
            };

            _networkService.SendStartUp(data);
        }

        #endregion

        #region 抖音数据上报

        /// <summary>
        /// 发送抖音手机直播口令数据
        /// </summary>
        /// <param name="shareUrl"></param>
        public void SendDouyinMobileStreamCode(string shareUrl, string type_Channel, string type_Column, string roomId, string roomTitle)
        {
            // Reports are skipped until the first keep-alive has filled aliveData.
            if (this.aliveData == null)
            {
                return;
            }

            var data = new DouyinMobileStreamCodeData
            {
                CalabashId = this.aliveData.CalabashId,
                UserId = this.aliveData.UserInfo.UserId,
                Agent = this.aliveData.Agent,
                Version = version4Report,
                ShareUrl = shareUrl,
                Type_Channel = type_Channel,
                Type_Column = type_Column,
                RoomId = roomId,
                RoomTitle = roomTitle
            };

            _networkService.SendDouyinMobileStreamCode(data);
        }
        #endregion
    }
}
