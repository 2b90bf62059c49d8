/*
 * Runs an action and, after each failure, waits a fixed time and tries again until the retries run
 * out.
 */
using System;
using System.Threading;

namespace ImageToPDFLib.Util
{
    public static class RetryUtility
    {
        /// <summary>
        /// numRetries counts extra tries, so 10 gives up to 11 calls with a retryTimeout pause in
        /// milliseconds after each failure. With 0 or less, the action runs once and its exception
        /// is rethrown.
        /// </summary>
        public static void RetryAction(Action action, int numRetries, int retryTimeout)
        {
            if (action == null)
                throw new ArgumentNullException("action");

            do
            {
                try
                {
                    action();
                    return; // success!
                }
                catch
                {
                    if (numRetries <= 0)
                        throw; // don't eat the exception

                    // wait for the specified timeout
                    Thread.Sleep(retryTimeout);
                }
            }
            while (numRetries-- > 0);

        }
    }
}
