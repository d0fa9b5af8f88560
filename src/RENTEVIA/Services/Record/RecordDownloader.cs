using Calabash.Common;
using RENTEVIA.Abstract;
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace RENTEVIA.Services.Record
{
    /// <summary>
    /// Saves the bytes of a room's live stream (LiveUrl) to a file until the stream ends or the
    /// recording is cancelled.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class RecordDownloader : IRecordDownloader
    {
        private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        public async Task RunAsync(IRecordSession session, string dest, CancellationTokenSource cancellationToken)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Get, session.Room.LiveUrl))
            {
                if (!string.IsNullOrEmpty(session.Room.RefenceUrl))
                {
                    request.Headers.Referrer = new Uri(session.Room.RefenceUrl);
                }

                using (var response = (await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken.Token)).EnsureSuccessStatusCode())
                using (var source = await response.Content.ReadAsStreamAsync(cancellationToken.Token))
                using (var file = new FileStream(dest, FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    var buffer = new byte[81920];
                    int read;
                    try
                    {
                        while ((read = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken.Token)) > 0)
                        {
                            await file.WriteAsync(buffer, 0, read);
                            await file.FlushAsync();
                        }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                }
            }
        }
    }
}
