using Calabash.Common;
using Microsoft.Extensions.Configuration;
using RENTEVIA.Abstract;
using System.Collections.Generic;
using System.Linq;

namespace RENTEVIA.Services
{
    /// <summary>
    /// The video presets shipped in the settings section "App:VideoSettingTemplates", with the keys
    /// of the portrait and landscape defaults.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class VideoSettingTemplateProvider : List<IVideoSettingTemplate>, IVideoSettingTemplateProvider
    {
        public VideoSettingTemplateProvider(IConfiguration configuration)
        {
            var section = configuration.GetSection("App:VideoSettingTemplates");
            AddRange(section.GetSection("Templates").GetChildren().Select(p => new VideoSettingTemplate(p)));
            Vertical_Default = this.First(p => p.Key == section["Vertical_Default"]);
            Horizontal_Default = this.First(p => p.Key == section["Horizontal_Default"]);
        }

        public IVideoSettingTemplate Vertical_Default { get; }

        public IVideoSettingTemplate Horizontal_Default { get; }

        private class VideoSettingTemplate : IVideoSettingTemplate
        {
            public VideoSettingTemplate(IConfigurationSection section)
            {
                Key = section["Key"];
                VideoBitrate = uint.Parse(section["VideoBitrate"]);
                VideoFPS = new VideoFPS(uint.Parse(section["FPS"]));
                Resolution = new Resolution(uint.Parse(section["Width"]), uint.Parse(section["Height"]));
            }

            public string Key { get; }
            public uint VideoBitrate { get; }
            public IVideoFPS VideoFPS { get; }
            public IResolution Resolution { get; }
        }

        private class VideoFPS : IVideoFPS
        {
            public VideoFPS(uint fps)
            {
                num = fps;
                den = 1;
            }

            public string Value => num.ToString();
            public double FPS => num / (double)den;
            public uint num { get; }
            public uint den { get; }
            public string FriendName => $"{num}fps";
        }

        private class Resolution : IResolution
        {
            public Resolution(uint width, uint height)
            {
                Width = width;
                Height = height;
            }

            public string FriendName => $"{Width}x{Height}";
            public uint Width { get; }
            public uint Height { get; }
        }
    }
}
