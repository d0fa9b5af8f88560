/*
 * Completes a TaskCompletionSource from a thread-pool task on the default scheduler, so
 * continuations do not run inline on the caller's thread; the call is fire-and-forget, and
 * completing an already finished source has no effect.
 */
using Calabash.Util.Logger;
using System.Threading;
using System.Threading.Tasks;

namespace RENTEVIA.Services
{
    public static class TaskExtensions
    {
        public static void TrySetResultAsync<TResult>(this TaskCompletionSource<TResult> taskCompletionSource, TResult result)
        {

            _ = Task.Factory.StartNew(() =>
            {
                taskCompletionSource.TrySetResult(result);
            }, CancellationToken.None,
                TaskCreationOptions.None,
                TaskScheduler.Default);
        }
    }
}
