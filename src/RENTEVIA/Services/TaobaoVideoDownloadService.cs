using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Calabash.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using RENTEVIA.Abstract.NetworkDTO;
using RENTEVIA.Common.Extensions;

namespace RENTEVIA.Services
{
    /// <summary>
    /// Taobao replay download: the replay page is opened in the download window's browser
    /// (<see cref="LiveUrl"/>), its handler finds the video (<see cref="ReplayUrl"/>), and the
    /// video is saved as the chosen folder and name; an m3u8 list is saved as its joined segments.
    /// Progress, end and errors go out as <see cref="DownloadMessage"/>, the saved file as
    /// <see cref="ReplaySavePath"/>.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    internal class TaobaoVideoDownloadService : ITaobaoVideoDownloadService
    {
        private readonly IMessageBus messageBus;
        private readonly ITaobaoLiveService taobaoLiveService;
        private readonly IReportService reportService;
        private string replayUrl;
        private string savedFilePath;
        private string savedFileName;
        private CancellationTokenSource cancel;

        public TaobaoVideoDownloadService(IMessageBus messageBus, ITaobaoLiveService taobaoLiveService, IReportService reportService)
        {
            this.messageBus = messageBus;
            this.taobaoLiveService = taobaoLiveService;
            this.reportService = reportService;
            messageBus.Subscre<ReplayUrl>(e => replayUrl = e.Url, 9999);
        }

        public ITaobaoLiveService GetLiveManager() => taobaoLiveService;

        public void NavigateUrl(string url)
        {
            replayUrl = null;
            messageBus.Publish(new LiveUrl(url));
        }

        /// <summary>
        /// A Taobao token is shared as a text holding a short link; the link opens the page.
        /// </summary>
        public string AnalyseAddressAsTkl(string Address)
        {
            return Address?.GetRegex("https?://[^\\s￥$€₳¢₴()（）]+");
        }

        public void SetSavedFilePath(string dir) => savedFilePath = dir;

        public void SetSavedFileName(string name) => savedFileName = name;

        public void OpenSavedFilePath()
        {
            if (Directory.Exists(savedFilePath))
            {
                Process.Start(new ProcessStartInfo(savedFilePath) { UseShellExecute = true });
            }
        }

        public void DownloadCancel() => cancel.SafeCancel();

        public void DownloadStart()
        {
            if (string.IsNullOrEmpty(replayUrl) || string.IsNullOrEmpty(savedFilePath) || string.IsNullOrEmpty(savedFileName))
            {
                messageBus.Publish(new DownloadMessage(DownloadMessageType.Error, errorInfo: string.IsNullOrEmpty(replayUrl) ? "未找到回放视频" : "请选择保存位置和文件名"));
                return;
            }
            cancel.SafeCancel();
            cancel = new CancellationTokenSource();
            _ = DownloadAsync(replayUrl, savedFilePath, savedFileName, cancel.Token);
        }

        private async Task DownloadAsync(string url, string dir, string name, CancellationToken token)
        {
            var isList = new Uri(url).AbsolutePath.EndsWith(".m3u8", StringComparison.OrdinalIgnoreCase);
            var path = Path.Combine(dir, name + (isList ? ".ts" : Path.GetExtension(new Uri(url).AbsolutePath)));
            try
            {
                using var client = new HttpClient();
                var parts = isList
                    ? (await client.GetStringAsync(url, token)).Split('\n').Select(x => x.Trim()).Where(x => x.Length > 0 && !x.StartsWith("#")).Select(x => new Uri(new Uri(url), x).ToString()).ToList()
                    : new[] { url }.ToList();
                var watch = Stopwatch.StartNew();
                long size = 0;
                using (var file = File.Create(path))
                {
                    var buffer = new byte[81920];
                    foreach (var part in parts)
                    {
                        using var stream = await client.GetStreamAsync(part, token);
                        int read;
                        while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                        {
                            await file.WriteAsync(buffer, 0, read, token);
                            size += read;
                            messageBus.Publish(new DownloadMessage(DownloadMessageType.Progress, new ProgressInfo(true, size / Math.Max(watch.Elapsed.TotalSeconds, 0.001), size)));
                        }
                    }
                }
                messageBus.Publish(new DownloadMessage(DownloadMessageType.Complete, new ProgressInfo(false, null, size)));
                messageBus.Publish(new ReplaySavePath(path));
                reportService.SendReplayDownload(ReplayType.Taobao);
            }
            catch (Exception e)
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                messageBus.Publish(new DownloadMessage(DownloadMessageType.Error, errorInfo: token.IsCancellationRequested ? "已取消" : e.Message));
            }
        }
    }
}
