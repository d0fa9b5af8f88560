/*
 * Extension methods on CancellationTokenSource that link parent and child sources, test their
 * state, and cancel or wait without throwing. A child made by NewChild or linked by AddChild is
 * cancelled through SafeCancel from a registration on the parent. Cancelling a parent therefore
 * cascades down the chain, and each source is disposed once its own cancel callbacks have run.
 * Every method swallows exceptions and falls back to null, false or true, so callers check results
 * with IsCancel or IsWait instead of catching.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RENTEVIA.Common.Extensions
{
    public static class CancellationExtensions
    {
        public static CancellationTokenSource NewChild(this CancellationTokenSource tokenSource)
        {
            try
            {
                // A null or already cancelled parent gives null instead of a child that would
                // never be linked.
                if (tokenSource.IsCancel())
                {
                    return null;
                }
                var cancel = new CancellationTokenSource();
                // Cancels the child when the parent cancels. If the parent cancels between the
                // check and this call, Register runs the callback at once and the child comes back
                // already cancelled.
                tokenSource.Token.Register(() => { SafeCancel(cancel); });
                return cancel;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void AddChild(this CancellationTokenSource tokenSource, CancellationTokenSource child)
        {
            try
            {
                if (tokenSource.IsCancel() || child.IsCancel())
                {
                    return;
                }
                tokenSource.Token.Register(() => { SafeCancel(child); });
            }
            catch (Exception)
            {
            }
        }


        public static bool IsCancel(this CancellationTokenSource tokenSource)
        {
            try
            {
                // A null source counts as cancelled, so callers can treat a missing source the
                // same as a finished one. Any exception also reads as cancelled.
                return tokenSource == null || tokenSource.IsCancellationRequested;
            }
            catch (Exception)
            {
                return true;
            }
        }

        public static bool IsWait(this CancellationTokenSource tokenSource)
        {
            try
            {
                // Exact inverse of IsCancel: true only for a non-null source with no cancellation
                // requested.
                return tokenSource != null && !tokenSource.IsCancellationRequested;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void SafeCancel(this CancellationTokenSource tokenSource, Action callback = null)
        {
            try
            {
                if (tokenSource.IsCancel())
                {
                    return;
                }
                // Registered before Cancel so that the callback and disposal run as part of the
                // cancellation itself, synchronously inside the Cancel call below.
                tokenSource.Token.Register(() =>
                {
                    callback?.Invoke();
                    tokenSource.Dispose();
                    tokenSource = null;
                });
                tokenSource.Cancel();
            }
            catch (Exception)
            {
            }
        }

        public static void SafeCancelAfter(this CancellationTokenSource tokenSource, TimeSpan delay, Action callback = null)
        {
            try
            {
                if (tokenSource.IsCancel())
                {
                    return;
                }
                tokenSource.Token.Register(() =>
                {
                    callback?.Invoke();
                    tokenSource.Dispose();
                    tokenSource = null;
                });
                // Unlike SafeCancel, the callback and disposal happen later, when the timer fires,
                // not on the calling thread.
                tokenSource.CancelAfter(delay);
            }
            catch (Exception)
            {
            }
        }

        public static async Task WaitCancel(this CancellationTokenSource tokenSource)
        {
            try
            {
                while (tokenSource.IsWait())
                {
                    // The loop ends only when the token cancels and Task.Delay throws. The catch
                    // turns that into normal completion, so awaiting this returns once the source
                    // is cancelled, or at once if it is null or already cancelled.
                    await Task.Delay(TimeSpan.FromDays(10), tokenSource.Token);
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
