using Calabash.Common;
using RENTEVIA.Abstract;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xilium.CefGlue;

namespace RENTEVIA.Services.Record
{
    /// <summary>
    /// Reads a room page and hands its content to the platform's sessions. A platform of
    /// RefType 1 is read with the cookies its login window left in the browser.
    /// </summary>
    [Inject(LifetimeType.InstancePerDependency)]
    class RecordLive : IRecordLive
    {
        private static readonly HttpClient client = new HttpClient();

        public IRecordPlatform Platform { get; set; }

        public async Task<bool> RefSourceAsync(IRecordRoom room, CancellationTokenSource cancellationToken)
        {
            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Get, room.RoomUrl))
                {
                    request.Headers.UserAgent.ParseAdd("Mozilla/5.0 (Windows NT 10.0; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0 Safari/537.36");
                    if (Platform.RefType == 1)
                    {
                        var cookies = await CefCookieManager.GetGlobal(null).VisitAllCookiesAsync();
                        var domain = Platform.Host.Substring(Platform.Host.IndexOf('.'));
                        request.Headers.TryAddWithoutValidation("Cookie", string.Join("; ", (cookies ?? new System.Collections.Generic.List<CefCookie>()).Where(c => c.Domain != null && c.Domain.EndsWith(domain)).Select(c => $"{c.Name}={c.Value}")));
                    }

                    using (var response = await client.SendAsync(request, cancellationToken.Token))
                    {
                        Platform.SessionProvider.RefSession(await response.Content.ReadAsStringAsync(cancellationToken.Token));
                        return response.IsSuccessStatusCode;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
