// Stands in for the Android platform (Mono.Android): the phone's one UI thread, run as Android's main looper.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Xamarin.Forms
{
    /// <summary>
    /// Runs queued work one piece at a time, each once it is due. As the synchronization context of
    /// its thread it brings await continuations back there, and it counts the async void methods
    /// started there until they end.
    /// </summary>
    internal sealed class UiThread : SynchronizationContext
    {
        private readonly List<(TimeSpan Due, Action Work)> _queue = new List<(TimeSpan, Action)>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private readonly Thread _thread;
        private int _pending;
        private int _stuck;
        private Exception _fault;

        public UiThread()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "UI thread" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        private bool WorkDue => _queue.Count > 0 && _queue[0].Due <= _clock.Elapsed;

        public void Post(Action work, TimeSpan delay = default)
        {
            lock (_queue)
            {
                var due = _clock.Elapsed + delay;
                _queue.Insert(_queue.FindLastIndex(item => item.Due <= due) + 1, (due, work));
                Monitor.PulseAll(_queue);
            }
        }

        public override void Post(SendOrPostCallback callback, object state) => Post(() => callback(state));

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted()
        {
            lock (_queue)
                _pending++;
        }

        public override void OperationCompleted()
        {
            lock (_queue)
            {
                _pending--;
                _stuck = Math.Min(_stuck, _pending);
                Monitor.PulseAll(_queue);
            }
        }

        /// <summary>
        /// Waits until no work is due and nothing started here is still running; async work that
        /// stood still for 10 seconds waits for what never comes and is no longer waited for, and
        /// while the user is asked (waitsForUser), some of it waits for the answer, so 1 second of
        /// standing still is enough. Then throws the first failure of the work run since the last
        /// call.
        /// </summary>
        public void WaitIdle(Func<bool> waitsForUser)
        {
            lock (_queue)
            {
                while (WorkDue || _pending > _stuck)
                    if (!Monitor.Wait(_queue, TimeSpan.FromSeconds(waitsForUser() ? 1 : 10)))
                        _stuck = _pending;
                var fault = _fault;
                _fault = null;
                if (fault != null)
                    ExceptionDispatchInfo.Capture(fault).Throw();
            }
        }

        private void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Action work;
                lock (_queue)
                {
                    while (!WorkDue)
                        Monitor.Wait(_queue, _queue.Count == 0 ? Timeout.Infinite : Math.Max(0, (int)Math.Ceiling((_queue[0].Due - _clock.Elapsed).TotalMilliseconds)));
                    work = _queue[0].Work;
                    _queue.RemoveAt(0);
                    _pending++;
                }
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    lock (_queue)
                        _fault ??= e;
                }
                OperationCompleted();
            }
        }
    }
}
