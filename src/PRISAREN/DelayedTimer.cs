/*
 * Debounces an action: each Schedule cancels whatever is pending and starts a fresh delay, and the
 * action runs only if that delay ends with no later Schedule, CancelWorkingSchedules or Dispose in
 * between. Two guards stop a superseded run: its cancellation token, and a version counter that
 * every cancel increments. The action runs on whatever context the awaited delay resumes on.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PRISAREN
{
    //This class is for preventing multiply button click. The action runs only after the delay has passed without a new schedule.
    public class DelayedTimer : IDisposable
    {
        private readonly Action _action;
        private readonly TimeSpan _delay;

        private ConcurrentBag<CancellationTokenSource> _stoppers = new ConcurrentBag<CancellationTokenSource>();
        /// <summary>
        /// Each pending run compares this with the value it captured, so any later increment marks
        /// the run stale even when its token was not yet cancelled.
        /// </summary>
        private long version;

        public DelayedTimer(Action action, TimeSpan delay)
        {
            _action = action;
            _delay = delay;
        }

        public void Schedule()
        {
            CancelWorkingSchedules();
            var stopper = new CancellationTokenSource();
            _stoppers.Add(stopper);
            // The version read here is the one just incremented by the cancel above, so only a
            // later cancel outdates this run.
            Run(stopper, version);
        }

        public void CancelWorkingSchedules()
        {
            Interlocked.Increment(ref version);
            foreach (var it in _stoppers)
            {
                it.Cancel();
            }
            // Keeps only sources that are not yet cancelled, so the bag does not grow with every
            // Schedule.
            Interlocked.Exchange(ref _stoppers, new ConcurrentBag<CancellationTokenSource>(_stoppers.Where(it => !it.IsCancellationRequested)));
        }

        private async void Run(CancellationTokenSource stopper, long v)
        {
            try
            {
                await Task.Delay(_delay, stopper.Token);
            }
            catch (OperationCanceledException) { }
            if (version > v)
                return; //it was reset
            if (stopper.IsCancellationRequested)
                return; //canceled

            _action();

        }

        /// <summary>
        /// Only cancels pending runs; Schedule still works afterwards.
        /// </summary>
        public void Dispose()
        {
            CancelWorkingSchedules();
        }
    }
}
