using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

// One telephony stand-in and one IPC server per process: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CTI.Tests
{
    static class TestSupport
    {
        /// <summary>
        /// Waits up to ten seconds for a condition that an event thread makes true.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(10))
                    return false;
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
