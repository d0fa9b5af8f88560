using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

using RENTEVIA.Abstract;

namespace RENTEVIA.Common.Extensions
{
    public static class ProcessExtensions
    {
        /// <summary>
        /// Completes with Cancel if the token is already cancelled, Complete on exit code 0,
        /// otherwise Error. If the process cannot be started, the task faults with
        /// InvalidOperationException.
        /// </summary>
        public static Task<ProcessState> RunAsync(this Process process,CancellationTokenSource cancellationTokenSource)
        {
            var tcs = new TaskCompletionSource<ProcessState>();
            // An already-cancelled source resolves the task at once, and the process is not
            // started.
            if (cancellationTokenSource.IsCancel())
            {
                tcs.TrySetResult(ProcessState.Cancel);
                return tcs.Task;
            }
             // Cancelling at any time kills the process. Kill throws if the process has not
             // started or has already exited, which is why the exception is swallowed. The
             // registration ends with the task.
             var registration = cancellationTokenSource.Token.Register(() =>
            {
                try
                {
                        process.Kill();
                }
                catch (Exception)
                {
                }
            });
            tcs.Task.ContinueWith(_ => registration.Dispose());
            // Without this flag Exited never fires and the task would never complete.
            process.EnableRaisingEvents = true;
            process.Exited += (sender, e) =>
            {
                try
                {
                    // WaitForExit here lets the redirected output and error streams drain before
                    // the result is set. This keeps the last lines from arriving after the caller
                    // resumes.
                    process.WaitForExit();
                    // Cancellation wins over the exit code, because a killed process has a nonzero
                    // code that would otherwise read as Error.
                    var result = cancellationTokenSource.IsCancel()?ProcessState.Cancel : (process.ExitCode == 0 ? ProcessState.Complete : ProcessState.Error);
                    tcs.TrySetResult(result);
                }
                catch (Exception)
                {
                }
            };

            var started = false;
            try
            {
               started= process.Start();
            }
            catch (Exception)
            {
                started = false;
            }
            if (!started)
            {
                tcs.TrySetException(new InvalidOperationException($"Could not start process {process}"));
            }
            else
            {

                // Async reads can begin only after Start, and only for streams that were
                // redirected, otherwise they throw.
                if (process.StartInfo.RedirectStandardError)
                    process.BeginErrorReadLine();
                if (process.StartInfo.RedirectStandardOutput)
                    process.BeginOutputReadLine();
            }
            return tcs.Task;
        }
        /// <summary>
        /// The process is disposed when the task completes. The output callback is skipped once
        /// cancelled and for the null line that marks end of stream.
        /// </summary>
        public static async Task<ProcessState> RunAsync(this ProcessStartInfo info, Action<OutputType, string> output, CancellationTokenSource cancellationTokenSource)
        {
            using (var process = new Process { StartInfo = info })
            {
                if (process.StartInfo.RedirectStandardOutput && output != null)
                    process.OutputDataReceived += (sender, e) =>
                     {
                         if (cancellationTokenSource.IsCancel() || e.Data == null) return;
                         output(OutputType.Info, e.Data);
                     };
                if (process.StartInfo.RedirectStandardError && output != null)
                    process.ErrorDataReceived += (sender, e) =>
                    {
                        if (cancellationTokenSource.IsCancel() || e.Data == null) return;
                        output(OutputType.Error, e.Data);
                    };
                return await process.RunAsync(cancellationTokenSource);
            }

        }

        /// <summary>
        /// If filename is given, only processes whose main module path equals it exactly are
        /// killed. Reading MainModule can throw for processes of another bitness or with higher
        /// rights; such a process is passed over and the loop goes on.
        /// </summary>
        public static void KillProcess(this string processName,string filename=null)
        {
            try
            {
                var procs = Process.GetProcessesByName(processName);
                if (procs?.Length > 0)
                    foreach (var item in procs)
                    {
                        // 特殊处理，针对特殊进程执行的文件路径判断
                        try
                        {
                            if (filename == null || item.MainModule.FileName== filename)
                                item.Kill();
                        }
                        catch (Exception)
                        {
                        }
                    }
            }
            catch (Exception)
            {

            }
        }
        public static bool ExistsProcess(this string processName)
        {
            //该方法会异常
            try
            {
          return Process.GetProcessesByName(processName)?.Length >0;
            }
            catch (Exception)
            {
            }
            return false;
        }
    }

    #region ProcessExitCode

    public enum OutputType
    {
        Info = 0,
        Error = 1
    }

    public enum ProcessState
    {
        /// <summary>
        /// Complete is zero, so an unset state reads as Complete.
        /// </summary>
        Complete = 0, //完成
        Cancel = 1, //取消
        Error = 2, //异常
    }

    #endregion
}
