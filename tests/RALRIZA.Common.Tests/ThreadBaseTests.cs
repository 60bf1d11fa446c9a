/*
 * Tests a ThreadBase subclass that counts the passes of its Process loop, checking the count after
 * Stop, after Suspend and Resume, and when Process returns false. Each test starts the worker with
 * a null parameter, polls with WaitUntil, then asserts on Passes, Ended and the state queries.
 */
using System.Threading;
using Xunit;

namespace RALRIZA.Common.Tests
{
    public class ThreadBaseTests
    {
        private class Counter : ThreadBase
        {
            public int Passes;
            public int Limit = int.MaxValue;
            public bool Ended;

            protected override bool Process(object param)
            {
                // The return value is not used, so every pass counts whatever this returns.
                IsStoped(5);
                // The pass that raises Passes to Limit returns false; with Limit 3 the third
                // increment gives 3, and 3 < 3 is false.
                return Interlocked.Increment(ref Passes) < Limit;
            }

            protected override void Epilogue()
            {
                Ended = true;
            }
        }

        private static bool WaitUntil(System.Func<bool> condition)
        {
            // Polls up to 200 times at 10 ms, roughly two seconds, then checks once more for the
            // result.
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(10);
            return condition();
        }

        [Fact]
        public void ProcessRunsUntilStop()
        {
            Counter worker = new Counter();
            worker.Start(null);
            Assert.True(WaitUntil(() => worker.Passes > 2));
            worker.Stop();
            Assert.True(worker.Ended);
            Assert.False(worker.IsThreadAllocated);
            int passes = worker.Passes;
            // The count must stay the same after Stop.
            Thread.Sleep(50);
            Assert.Equal(passes, worker.Passes);
        }

        [Fact]
        public void SuspendHoldsTheLoopUntilResume()
        {
            Counter worker = new Counter();
            worker.Start(null);
            try
            {
                Assert.True(WaitUntil(() => worker.Passes > 0));
                worker.Suspend();
                Assert.True(worker.IsSuspend());
                // Lets any pass already under way finish before the count is sampled.
                Thread.Sleep(50);
                int passes = worker.Passes;
                Thread.Sleep(150);
                Assert.Equal(passes, worker.Passes);
                worker.Resume();
                Assert.True(WaitUntil(() => worker.Passes > passes));
            }
            finally
            {
                worker.Stop();
            }
        }

        [Fact]
        public void AFalseReturnEndsTheLoop()
        {
            Counter worker = new Counter { Limit = 3 };
            worker.Start(null);
            Assert.True(WaitUntil(() => worker.Ended));
            Assert.True(worker.IsStoped());
            // Traced through Process with Limit 3, exactly three passes run.
            Assert.Equal(3, worker.Passes);
            worker.Stop();
        }
    }
}
