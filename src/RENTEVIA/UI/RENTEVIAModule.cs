/*
 * Registers the module as a singleton and picks, in its constructor, where its XAML resources and
 * views come from. When the __USE_SITE_OF_ORIGIN_FILE__ environment variable parses as true, they
 * load from files under the application base directory; otherwise they load from resources
 * embedded in this assembly. The module holds no UI logic of its own, and Resources and
 * CreateUIElement forward to whichever provider the constructor chose.
 * GlobalResourceDictionariesProvider makes the same choice on its own for the shared style
 * dictionaries, reading the variable again when it is built.
 */
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using RENTEVIA.Abstract;
using LiveTool.Interface;
using System;
using System.Collections.Generic;
using System.Windows;
namespace RENTEVIA.UI
{
    [Inject(LifetimeType.Singleton)]
    class RENTEVIAModule : IECAModule, ILiveModule, ICalabashModule, IResourceDictionaryProvider, IUIElementFactory
    {
        /// <summary>
        /// Both fields are set to the same nested provider instance, which implements both
        /// interfaces.
        /// </summary>
        private readonly IResourceDictionaryProvider resourceDictionaryProvider;
        private readonly IUIElementFactory ui_elementFactory;

        /// <summary>
        /// Returned as ICalabashModule.Id and passed to both nested providers as the module
        /// identifier.
        /// </summary>
        internal const string moduleId = "rentevia";

        /// <summary>
        /// Module 实例
        /// </summary>
        /// <param name="loggerProvider"></param>
        public RENTEVIAModule(ILoggerProvider loggerProvider)
        {
            // Only text that bool.TryParse reads as true ("True", "true", any casing) selects
            // files. A missing variable, an empty value, "1" or "yes" all leave this false and
            // select embedded resources.
            bool useSiteOfOriginFile = Boolean.TryParse(Environment.GetEnvironmentVariable("__USE_SITE_OF_ORIGIN_FILE__"), out var result) && result;

            // 使用 资源文件 或 应用程序局部化文件 作为UI数据源
            if (useSiteOfOriginFile)
            {
                var moduleProvider = new Internal_SiteOfOriginFileApplicationModule(loggerProvider, moduleId);
                this.resourceDictionaryProvider = moduleProvider; this.ui_elementFactory = moduleProvider;
            }
            else
            {
                var moduleProvider = new Internal_ManifestResourceApplicationModule(loggerProvider, moduleId);
                this.resourceDictionaryProvider = moduleProvider; this.ui_elementFactory = moduleProvider;
            }
        }

        #region ICalabashModule
        /// <summary>
        /// These are explicit implementations, so Id and Name are reachable only through an
        /// ICalabashModule reference.
        /// </summary>
        string ICalabashModule.Id => moduleId;
        string ICalabashModule.Name => "直播设置";
        #endregion
        #region IResourceProvider
        /// <summary>
        /// 模块提供的资源上下文
        /// </summary>
        public IEnumerable<ResourceDictionary> Resources => resourceDictionaryProvider.Resources;

        /// <summary>
        /// 加载视图资源
        /// </summary>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        public FrameworkElement CreateUIElement(string resourceName)
        {
            // The name is resolved by the provider chosen in the constructor. For example,
            // DanmuRoom passes "danmu/DanmuWindow.xaml" through UIHelper.CreateWindow.
            return ui_elementFactory.CreateUIElement(resourceName);
        }
        #endregion

        /// <summary>
        /// 资源文件模式
        /// </summary>
        class Internal_ManifestResourceApplicationModule : ManifestResourceApplicationModule, IResourceDictionaryProvider, IUIElementFactory
        {
            /// <summary>
            /// Passes this assembly, the module id and the names "resource", "styles" and "view" to
            /// the manifest-resource base.
            /// </summary>
            internal Internal_ManifestResourceApplicationModule(ILoggerProvider loggerProvider, string moduleId)
                : base(typeof(RENTEVIAModule).Assembly, moduleId, "resource", "styles", "view")
            {
            }
        }

        /// <summary>
        /// 局部化文件
        /// </summary>
        class Internal_SiteOfOriginFileApplicationModule : SiteOfOriginFileApplicationModule, IResourceDictionaryProvider, IUIElementFactory
        {
            /// <summary>
            /// Paths resolve against AppDomain.CurrentDomain.BaseDirectory, the folder the process
            /// started from, and the base gets a logger taken from loggerProvider.
            /// </summary>
            internal Internal_SiteOfOriginFileApplicationModule(ILoggerProvider loggerProvider, string moduleId)
                : base(AppDomain.CurrentDomain.BaseDirectory, moduleId, loggerProvider.GetLogger("GarvaZoLive Module"), "resource", "styles", "view")
            {
            }
        }
    }

    /// <summary>
    /// 全局基础资源
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class GlobalResourceDictionariesProvider : IResourceDictionaryProvider
    {
        private readonly IResourceDictionaryProvider internal_provider;

        /// <summary>
        /// 程序集的所有公开资源
        /// </summary>
        public IEnumerable<ResourceDictionary> Resources => internal_provider.Resources;

        /// <summary>
        /// 构造函数
        /// </summary>
        public GlobalResourceDictionariesProvider()
        {
            // Uses the same switch as RENTEVIAModule; both must agree or global styles and module views
            // come from different sources.
            bool useSiteOfOriginFile = Boolean.TryParse(Environment.GetEnvironmentVariable("__USE_SITE_OF_ORIGIN_FILE__"), out var result) && result;

            // 使用 资源文件 或 应用程序局部化文件  作为UI数据源
            IResourceDictionaryProvider provider;
            // The test is negated here: false selects embedded resources and true selects files,
            // the same mapping RENTEVIAModule uses.
            if (!useSiteOfOriginFile)
                provider = new Internal_ManifestResourceDictionariesProvider();
            else
                provider = new Internal_SiteOfOriginFileResourceDictionariesProvider();

            this.internal_provider = provider;
        }

        /// <summary>
        /// 资源文件
        /// </summary>
        class Internal_ManifestResourceDictionariesProvider : ManifestResourceDictionariesProvider, IResourceDictionaryProvider
        {
            /// <summary>
            /// Scans only this assembly, and passes only "resource" and "styles" because this type
            /// supplies dictionaries, not views.
            /// </summary>
            internal Internal_ManifestResourceDictionariesProvider()
                : base(new System.Reflection.Assembly[] { typeof(GlobalResourceDictionariesProvider).Assembly }, "resource", "styles")
            {
            }
        }

        /// <summary>
        /// 局部化文件
        /// </summary>
        class Internal_SiteOfOriginFileResourceDictionariesProvider : SiteOfOriginFileResourceDictionariesProvider, IResourceDictionaryProvider
        {
            /// <summary>
            /// The single search root is the application base directory.
            /// </summary>
            internal Internal_SiteOfOriginFileResourceDictionariesProvider()
                : base(new string[] { AppDomain.CurrentDomain.BaseDirectory }, "resource", "styles")
            {
            }
        }
    }
}
