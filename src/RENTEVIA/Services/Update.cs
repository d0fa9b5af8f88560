/*
 * Reads the App:Update configuration section once into UpdateConfigureItem, whose non-public
 * fields carry PropertyName attributes. It then exposes the update URL, the logger URL and the
 * logger window size as read-only values of a singleton IUpdateConfigure.
 */
using Calabash.Common;
using LiveTool.Interface;
using LiveTool.Interface.Configure;
using Microsoft.Extensions.Configuration;
using System.Drawing;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using NLog;
using NLog.Targets;
using NLog.Config;

namespace RENTEVIA.Services
{
    class UpdateConfigureItem
    {
        /// <summary>
        /// The attribute names are the configuration keys; for example, the window key supplies the
        /// nested width and height.
        /// </summary>
        [PropertyName("updateUrl")]
        internal string updateUrl;
        [PropertyName("loggerUrl")]
        internal string loggerUrl;
        [PropertyName("window")]
        internal UpdateWindowSizeConfigureItem window_size;
    }
    class UpdateWindowSizeConfigureItem
    {
        [PropertyName("width")]
        internal int width;
        [PropertyName("height")]
        internal int height;
    }

    [Inject(LifetimeType.Singleton)]
    class UpdateConfigure:IUpdateConfigure
    {        
        public UpdateConfigure(IConfiguration configuration) {
            // The binder options are set to include non-public members and attribute-named
            // members, which the internal fields of UpdateConfigureItem rely on.
            var item = configuration.GetSection("App:Update").Get<UpdateConfigureItem>(option => {
                option.BindNonPublicProperties = true;
                option.BindPropertiesWithAttribute = true;
            });

            this.Url = item.updateUrl;
            this.LoggerUrl = item.loggerUrl;
            // Width and height are copied into a System.Drawing.Size here. Because the properties
            // are get-only and set only in the constructor, later configuration changes do not
            // reach them.
            this.LoggerWindowSize = new Size(item.window_size.width,item.window_size.height);
        }
        public string Url { get; }
        public string LoggerUrl { get; }
        public Size LoggerWindowSize { get; }
    }
}
