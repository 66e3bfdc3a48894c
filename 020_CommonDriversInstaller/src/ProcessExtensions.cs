/*
 * Lets a caller await a Process's exit, which completes when Exited fires or fails when the token
 * is cancelled.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Drivers.Installer
{
    public static class ProcessExtensions
    {
        public static Task WaitForExitAsync(this Process process, CancellationToken cancellationToken = default)
        {
            if (process is null)
            {
                throw new ArgumentNullException(nameof(process));
            }

            // The null check sits outside the async method, so a null process throws at the call
            // rather than inside the returned task.
            return WaitForExitInternalAsync(process, cancellationToken);
        }

        private static async Task WaitForExitInternalAsync(this Process process, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<bool>();

            // exit proc handler
            EventHandler exitedHandler = (sender, e) => Task.Run(() => tcs.TrySetResult(true));
            // Exited fires only with EnableRaisingEvents on; the handler is attached before
            // HasExited is checked, so an exit between the two steps is not missed.
            process.EnableRaisingEvents = true;
            process.Exited += exitedHandler;
            try
            {
                if (process.HasExited)
                {
                    return;
                }

                // cancellation token
                using (cancellationToken.Register(() => Task.Run(() => tcs.TrySetCanceled())))
                {
                    await tcs.Task.ConfigureAwait(false);
                }
            }
            finally
            {
                //cleanup event and exit proc
                process.Exited -= exitedHandler;
            }
        }

    }
}
