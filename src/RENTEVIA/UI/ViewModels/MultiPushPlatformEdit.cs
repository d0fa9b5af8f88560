/*
 * Backs the dialog that adds or edits one multi-push room. The host sets OwnerWindow and then
 * calls SetPlatform, which copies the given room into a private MultiPushRoom, watches it for
 * changes and, for a DouYin room being modified, hands off at once to the DouYin stream-code
 * editor. OK and Cancel move between step 0 and step 1, then check the name, the rtmp address and
 * name uniqueness before saving through IMultiPushRoomProvider and setting DialogResult. Stream
 * codes arrive later as OneKeyStreamCode or DouyinRoomInfo bus messages, and a DouyinRoomInfo
 * message also records a live room and closes the window.
 */
using Autofac;
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using LiveTool.UI.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace RENTEVIA.UI.ViewModels
{
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.multiPushPlatformEdit")]
    internal class MultiPushPlatformEdit : ViewModel, IMultiPushPlatfromEdit
    {
        /// <summary>
        /// True when an existing room is edited. It makes SetPlatform start at step 1, changes the
        /// uniqueness check in OnOkHandler and makes DialogResult follow isChanged.
        /// </summary>
        public bool isModify = false;
        private Window window;
        /// <summary>
        /// Set by any property change on the copied room or its Stream, including the clearing done
        /// in OnRoomPropertyChanged. OnOkHandler saves only when this is true.
        /// </summary>
        private bool isChanged = false;
        /// <summary>
        /// Lets the first PlatForm change keep the copied stream fields; later PlatForm changes
        /// clear them.
        /// </summary>
        private bool first = true;
        private MultiPushRoom platform;
        /// <summary>
        /// 0 is the first page of the dialog and 1 the second. It is exposed through Step and
        /// raised by name, so the view can switch on it.
        /// </summary>
        private int step = 0;
        private readonly IMessageBoxHelper messageBoxHelper;
        private readonly IMessageBus eventEmitter;
        private readonly IEnumerable<IStreamCodeService> streamCodeServices;
        private readonly IMultiPushAuthorityService multiPushAuthorityService;
        private readonly IMultiPushLiveRoomManager multiPushLiveRoomManager;
        private readonly IMultiPushRoomProvider multiPushRoomProvider;
        private readonly ICalabashToastHelper calabashToastHelper;

        public MultiPushPlatformEdit(IMessageBoxHelper messageBoxHelper,
            IMessageBus eventEmitter,
            IEnumerable<IStreamCodeService> streamCodeServices,
            IMultiPushAuthorityService multiPushAuthorityService,
            IMultiPushLiveRoomManager multiPushLiveRoomManager,
            IMultiPushRoomProvider multiPushRoomProvider,
            ICalabashToastHelper calabashToastHelper)
        {
            this.messageBoxHelper = messageBoxHelper;
            this.eventEmitter = eventEmitter;
            this.streamCodeServices = streamCodeServices;
            this.multiPushAuthorityService = multiPushAuthorityService;
            this.multiPushLiveRoomManager = multiPushLiveRoomManager;
            this.multiPushRoomProvider = multiPushRoomProvider;
            this.calabashToastHelper = calabashToastHelper;
            
            // All four commands are created in the constructor, so their getters never return
            // null.
            OK = new CalabashCommand(OnOkHandler);
            Cancel = new CalabashCommand(OnCancelHandler);
            Open = new CalabashCommand(OnOpen);
            GetStreamCode = new CalabashCommand(OnGetStreamCodeHandler);

            // Both handlers read platform and window, so OwnerWindow and SetPlatform must be set
            // before either message type is published. The subscriptions last until Dispose.
            this.eventEmitter.Subscre<OneKeyStreamCode>(OnStreamCodeHandler, 9999);
            this.eventEmitter.Subscre<DouyinRoomInfo>(OnDouyinRoomInfoHandler, 9999);
        }

        /// <summary>
        /// Needs SetPlatform to have run, since it reads platform.PlatForm.
        /// </summary>
        private void OnOpen(object obj)
        {
            // DouYin and PinDuoDuo get only a hint toast over the dialog. The default arm of the
            // switch is never reached because of this check.
            if (platform.PlatForm == MultiPushPlatForm.DouYin || platform.PlatForm == MultiPushPlatForm.PinDuoDuo)
            {
                var msg = platform.PlatForm switch
                {
                    MultiPushPlatForm.DouYin => "使用抖音APP首页+号开播一次即可",
                    MultiPushPlatForm.PinDuoDuo => "使用拼多多APP“多多视频-右上角+号”开播一次即可",
                    _ => "",
                };

                calabashToastHelper.ShowToast(window, msg, null);
            }

            // TaoBao opens a web page through the shared OpenUrl command instead of showing a
            // toast.
            if (platform.PlatForm == MultiPushPlatForm.TaoBao)
                AppCommands.OpenUrl.Execute("https://taolive.taobao.com/settle/index.html", null);
        }

        /// <summary>
        /// Only a DouYin room with StatusCode 0 is updated. Any DouyinRoomInfo message, even null
        /// or failed, still closes the window below.
        /// </summary>
        private void OnDouyinRoomInfoHandler(DouyinRoomInfo douyinRoomInfo)
        {
            if (platform.PlatForm == MultiPushPlatForm.DouYin && douyinRoomInfo != null && douyinRoomInfo.StatusCode == 0)
            {
                // Overwrites the copied stream with the returned title, code, address and delay,
                // then saves it straight away without going through OK.
                platform.Stream.Name = douyinRoomInfo.RoomTitle;
                platform.Stream.Key = douyinRoomInfo.LiveCode;
                platform.Stream.Path = douyinRoomInfo.LiveUrl;
                platform.Stream.Delay = douyinRoomInfo.Delay.ToString();
                multiPushRoomProvider.Update(platform);

                var multiPushLiveRoom = new MultiPushLiveRoom();
                if (multiPushLiveRoom != null)
                {
                    // The live room gets three parts: the user id with cookies flattened by
                    // FormatCookies, the stream Id plus platform used later to find it again, and
                    // the DouYin profile with mode, room, stream and category ids.
                    multiPushLiveRoom.Update(new MultiPushLiveRoomUserInfo()
                    {
                        UserId = douyinRoomInfo.UserID,
                        Cookies = FormatCookies(douyinRoomInfo.CookieList)
                    });

                    multiPushLiveRoom.Update(new MultiPushLiveRoomPlatForm()
                    {
                        Id = platform.Stream.Id,
                        PlatForm = platform.PlatForm,
                    });

                    multiPushLiveRoom.Update(new MultiPushDoyuinLiveRoomProfile()
                    {
                        LiveMode = douyinRoomInfo.GetMode,
                        RoomId = douyinRoomInfo.RoomID,
                        StreamId = douyinRoomInfo.StreamID,
                        MainCategory = douyinRoomInfo.MainCategoryID,
                        SubCategory = douyinRoomInfo.SubCategoryID,
                        RoomName = douyinRoomInfo.RoomTitle,
                    });
                }

                multiPushLiveRoomManager.Update(multiPushLiveRoom);

            }

            // Dispatcher.Invoke runs the close on the UI thread, because a WPF window can only be
            // used from the thread that owns it.
            Application.Current.Dispatcher.Invoke(() =>
            {
                window.Close();
            });
        }

        private void OnStreamCodeHandler(OneKeyStreamCode obj)
        {
            // No platform check is made here. Writing Path and Key raises Stream change events, so
            // isChanged becomes true.
            Application.Current.Dispatcher.Invoke(() =>
            {
                platform.Stream.Path = obj.LiveUrl;
                platform.Stream.Key = obj.LiveCode;
            });
        }

        private void OnGetStreamCodeHandler(object obj)
        {
            OpenStreamCodeWindow();
        }

        private void OpenStreamCodeWindow()
        {
            // Picks the first registered service whose PlatForm matches the room. If none matches,
            // nothing opens.
            var streamCodeService = streamCodeServices?.FirstOrDefault(s => s.PlatForm == platform.PlatForm);
            var startConfig = new WindowStartConfig(true, this.window, true);
            if (streamCodeService == null) return;

            streamCodeService.OpenStreamCodeWindow(startConfig);
        }

        private void OnCancelHandler(object obj)
        {
            // On step 1, Cancel goes back to step 0. Only on step 0 does it close the dialog with
            // DialogResult false. Because modify mode starts at step 1, it takes two Cancels to
            // close.
            if (step == 1)
            {
                step = 0;
                TriggerPropertyChanged("Step");
            }
            else
            {
                window.DialogResult = false;
            }
        }

        public Window OwnerWindow { set => window = value; }

        [Obfuscation(Exclude = true)] public IMultiPushRoom PlatForm => platform;
        [Obfuscation(Exclude = true)] public int Step => step;

        private IEnumerable<IMultiPushRoom> platForms;

        /// <summary>
        /// Works on a copy, so the caller's room stays as it was until OK saves through the
        /// provider. Both window and platform are used by InitEditRoomInfo, so OwnerWindow must be
        /// set first.
        /// </summary>
        public void SetPlatform(IEnumerable<IMultiPushRoom> platForms,
                                IMultiPushRoom platform,
                                bool isModify = false)
        {
            this.platForms = platForms;
            this.isModify = isModify;
            this.step = isModify ? 1 : 0;

            // The new MultiPushRoom is expected to create its own Stream, since its fields are
            // written directly.
            var from = platform.Stream;
            this.platform = new MultiPushRoom()
            {
                PlatForm = platform.PlatForm,
                Remark = platform.Remark,
            };

            this.platform.Stream.Id = from.Id;
            this.platform.Stream.Name = from.Name;
            this.platform.Stream.Path = from.Path;
            this.platform.Stream.Key = from.Key;
            this.platform.Stream.Delay = from.Delay;

            (this.platform as INotifyPropertyChanged).PropertyChanged += OnRoomPropertyChanged;
            (this.platform.Stream as INotifyPropertyChanged).PropertyChanged += OnRoomPropertyChanged;

            // Runs after the change handlers are attached.
            InitEditRoomInfo();
        }

        /// <summary>
        /// Compares against nameof(PlatForm), which is the text "PlatForm", matching the room's own
        /// property name. Example: a user picks TaoBao and then KuaiShou. The first change keeps
        /// the copied values; the second sets Delay to "0" and empties Remark, Path, Key and Name.
        /// </summary>
        private void OnRoomPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            isChanged = true;
            if (e.PropertyName == nameof(PlatForm))
            {
                if (!first)
                {
                    platform.Remark = string.Empty;
                    this.platform.Stream.Delay = "0";
                    this.platform.Stream.Path = string.Empty;
                    this.platform.Stream.Key = string.Empty;
                    this.platform.Stream.Name = string.Empty;
                }

                if (first)
                {
                    first = false;
                }
            }
        }

        [Obfuscation(Exclude = true)] public ICommand OK { get; }
        [Obfuscation(Exclude = true)] public ICommand Cancel { get; }
        [Obfuscation(Exclude = true)] public ICommand GetStreamCode { get; }
        [Obfuscation(Exclude = true)] public ICommand Open { get; }

        /// <summary>
        /// Same dictionary as Platforms, used as the item source for choosing a platform.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public IDictionary<string, MultiPushPlatForm> PlatForms
        {
            get => Platforms;
        }

        private void InitEditRoomInfo()
        {
            // Only a DouYin room in modify mode skips this form. The form is hidden and the data
            // is sent to the DouYin stream-code editor instead.
            if (this.platform.PlatForm == MultiPushPlatForm.DouYin && this.isModify)
            {
                window.Hide();

                var startConfig = new WindowStartConfig(true, null, true);
                var douyinRoomInfo = new DouyinRoomInfo();
                var multiPushLiveRoom = multiPushLiveRoomManager.LiveRoomCollection.FirstOrDefault(liveroom => liveroom.LiveRoomPlatForm.Id == this.platform.Stream.Id && liveroom.LiveRoomPlatForm.PlatForm == this.platform.PlatForm);
                // If there is no live room with the same stream Id and platform, the method
                // returns here with the window hidden.
                if (multiPushLiveRoom == null) return;

                var cookies = ParseCookies(multiPushLiveRoom.LiveRoomUserInfo?.Cookies);
                if (multiPushLiveRoom.LiveRoomUserProfile is IMultiPushDoyuinLiveRoomProfile profile)
                {
                    // Empty categories are sent as "0". For example, MainCategory "" becomes "0",
                    // while "12" is passed on unchanged.
                    var mainCategoryID = string.IsNullOrEmpty(profile.MainCategory) ? "0" : profile.MainCategory;
                    var subCategoryID = string.IsNullOrEmpty(profile.SubCategory) ? "0" : profile.SubCategory;

                    douyinRoomInfo.MainCategoryID = mainCategoryID;
                    douyinRoomInfo.SubCategoryID = subCategoryID;
                    douyinRoomInfo.GetMode = profile.LiveMode;
                }

                douyinRoomInfo.CookieList = cookies;
                douyinRoomInfo.RoomTitle = this.platform.Stream.Name;
                douyinRoomInfo.LiveUrl = this.platform.Stream.Path;
                douyinRoomInfo.LiveCode = this.platform.Stream.Key;
                // Delay is stored as text, so it has to parse as an integer here. SetPlatform
                // copies it from the caller, and a PlatForm change resets it to "0".
                douyinRoomInfo.Delay = int.Parse(this.platform.Stream.Delay);
                douyinRoomInfo.UserID = multiPushLiveRoom.LiveRoomUserInfo?.UserId;

                // The service is cast to IDouyinStreamCodeService. If the matching service does
                // not implement it, no editor opens.
                var douyinStreamCodeService = streamCodeServices.FirstOrDefault(s => s.PlatForm == this.platform.PlatForm) as IDouyinStreamCodeService;
                if (douyinStreamCodeService != null)
                {
                    douyinStreamCodeService.EditStreamCode(startConfig, douyinRoomInfo);
                }
            }
        }

        /// <summary>
        /// Reverses FormatCookies. Splitting at the first '=' only keeps any later '=' in the
        /// value. For example, "a=1;t=x=y;" gives (a, 1) and (t, x=y), and the empty part after the
        /// last ';' is dropped.
        /// </summary>
        private List<Cookie> ParseCookies(string cookiesStr)
        {
            List<Cookie> result = new List<Cookie>();
            if (string.IsNullOrWhiteSpace(cookiesStr))
                return result;

            cookiesStr.Split(';', StringSplitOptions.RemoveEmptyEntries).ToList().ForEach(x =>
            {
                var parts = x.Split('=', 2);
                result.Add(new Cookie(parts[0], parts[1]));
            });

            return result;
        }

        /// <summary>
        /// Writes each cookie as name=value followed by ';'. For example, cookies a=1 and b=2 give
        /// "a=1;b=2;". A null list gives an empty string.
        /// </summary>
        private string FormatCookies(IEnumerable<Cookie> cookies)
        {
            string result = "";

            if (cookies == null) return result;

            cookies.ToList().ForEach(x =>
            {
                result += $"{x.Name}={x.Value};";
            });

            return result;
        }

        /// <summary>
        /// Keys are the enum names produced by string interpolation, such as "DouYin", and each
        /// maps back to its value.
        /// </summary>
        private IDictionary<string, MultiPushPlatForm> platforms = new Dictionary<string, MultiPushPlatForm>
        {
            {$"{ MultiPushPlatForm.DouYin }" , MultiPushPlatForm.DouYin },
            {$"{ MultiPushPlatForm.TaoBao }" , MultiPushPlatForm.TaoBao },
            {$"{ MultiPushPlatForm.KuaiShou }" , MultiPushPlatForm.KuaiShou },
            {$"{ MultiPushPlatForm.JingDong }" , MultiPushPlatForm.JingDong },
            {$"{ MultiPushPlatForm.PinDuoDuo }" , MultiPushPlatForm.PinDuoDuo },
            {$"{ MultiPushPlatForm.Other }" , MultiPushPlatForm.Other }
        };

        public IDictionary<string, MultiPushPlatForm> Platforms
        {
            get => platforms; set => platforms = value;
        }

        /// <summary>
        /// Checks run in order, and only the first matching branch runs. DouYin checks authority
        /// and then only hides the form and opens the stream-code window. TaoBao stops only when
        /// authority is refused. Step 0 only moves on to step 1. The field checks below therefore
        /// run on step 1 only.
        /// </summary>
        private void OnOkHandler(object obj)
        {
            var stream = this.platform.Stream;

            if (this.platform.PlatForm == MultiPushPlatForm.DouYin)
            {
                if (!multiPushAuthorityService.Authority(new WindowStartConfig(true, this.window), MultiPushPlatForm.DouYin)) return;
                window.Hide();
                OpenStreamCodeWindow();
            }
            else if (this.platform.PlatForm == MultiPushPlatForm.TaoBao && !multiPushAuthorityService.Authority(new WindowStartConfig(true, this.window), MultiPushPlatForm.TaoBao))
            {
                return;
            }
            else if (this.step == 0)
            {
                // Step 0 only moves to step 1. Name and address are not checked until the next OK.
                this.step = 1;
                TriggerPropertyChanged("Step");
            }
            else if (string.IsNullOrEmpty(stream.Name))
            {
                this.messageBoxHelper.Show(window, "房间名不可为空，请重新命名", "错误", true);
            }
            else if (string.IsNullOrEmpty(stream.Path) || !stream.Path.ToLower().StartsWith("rtmp://"))
            {
                if (this.platform.PlatForm == MultiPushPlatForm.DouYin || this.platform.PlatForm == MultiPushPlatForm.KuaiShou
                    || this.platform.PlatForm == MultiPushPlatForm.TaoBao)
                {
                    if (this.messageBoxHelper.Show(window, "直播地址不正确，是否要自动获取？", "错误", MessageBoxButton.OKCancel, true) == MessageBoxResult.OK)
                    {
                        OpenStreamCodeWindow();
                    }
                }
                else
                {
                    this.messageBoxHelper.Show(window, "直播地址不正确，请检查。", "错误", true);
                }
            }
            else if (isModify && platForms.Any(platform => platform.Stream?.Id != stream.Id && platform.Stream?.Name == stream.Name))
            {
                this.messageBoxHelper.Show(window, "房间名已存在，请重新命名", "错误", true);
            }
            else if (!isModify && platForms.Any(platform => platform.Stream?.Name == stream.Name))
            {
                this.messageBoxHelper.Show(window, "房间名已存在，请重新命名", "错误", true);
            }
            else
            {
                // When modifying, the room with the same stream Id is left out of the
                // duplicate-name check above. For example, renaming Id 1 to its own name "A"
                // passes, but taking the name "B" that Id 2 already uses is refused. Modify
                // returns DialogResult equal to isChanged, so an edit with no changes reports
                // false.
                if (isModify)
                {
                    if (isChanged)
                        multiPushRoomProvider.Update(this.platform);
                    this.window.DialogResult = isChanged;
                }
                else
                {
                    if (isChanged)
                        multiPushRoomProvider.Update(this.platform);
                    // A new room always closes with true, even if nothing changed and nothing was
                    // saved.
                    this.window.DialogResult = true;
                }
            }
        }

        protected override void Dispose()
        {
            // Both bus subscriptions and the property-changed handlers are removed here.
            this.eventEmitter.Desubscre<OneKeyStreamCode>(OnStreamCodeHandler);
            this.eventEmitter.Desubscre<DouyinRoomInfo>(OnDouyinRoomInfoHandler);
            // platform is null if SetPlatform never ran, so this check is needed before detaching
            // the handlers.
            if (platform != null)
            {
                (platform as INotifyPropertyChanged).PropertyChanged -= OnRoomPropertyChanged;
                if (platform.Stream != null)
                {
                    (platform.Stream as INotifyPropertyChanged).PropertyChanged -= OnRoomPropertyChanged;
                }
            }
        }
    }
}
