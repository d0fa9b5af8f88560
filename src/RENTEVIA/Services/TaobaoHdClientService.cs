using System.Diagnostics;
using System.IO;
using Calabash.Common;
using Microsoft.Extensions.Configuration;
using RENTEVIA.Abstract;

namespace RENTEVIA.Services
{
    /// <summary>
    /// The Taobao live client (淘宝开播工具), an outside program started from the path in the
    /// setting App:TaobaoHdClient.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class TaobaoHdClientService : ITaobaoHdClientService
    {
        private readonly string clientPath;
        private readonly IReportService reportService;

        public TaobaoHdClientService(IConfiguration configuration, IReportService reportService)
        {
            this.clientPath = configuration["App:TaobaoHdClient"];
            this.reportService = reportService;
        }

        public bool IsServiceStarted { get; set; }

        public void Start()
        {
            IsServiceStarted = true;
        }

        /// <summary>
        /// False when the client is not found where the setting points; an opened client is reported.
        /// </summary>
        public bool OpenHdClient()
        {
            Start();
            if (!File.Exists(clientPath))
            {
                return false;
            }
            Process.Start(new ProcessStartInfo(clientPath) { UseShellExecute = true });
            reportService.SendTaobaoHD();
            return true;
        }

        public void Stop()
        {
            IsServiceStarted = false;
        }
    }
}
