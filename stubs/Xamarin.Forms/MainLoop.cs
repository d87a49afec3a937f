// Stand-in for Xamarin.Forms (no registry here serves it): the UI thread of the phone, as one loop thread per process.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Xamarin.Forms
{
    /// <summary>
    /// The main (UI) thread: one thread for the whole process with a SynchronizationContext that runs posted work in order,
    /// so async void handlers and their continuations run on it one after the other. The device runs every input through
    /// Invoke and then waits with WaitIdle. Start may be called any number of times (it starts the thread once).
    /// </summary>
    public static class MainLoop
    {
        sealed class LoopContext : SynchronizationContext
        {
            public readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
            public int Operations, Timers;
            public volatile bool Busy;

            public override void Post(SendOrPostCallback d, object state) => Queue.Add(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
            public override void OperationStarted() => Interlocked.Increment(ref Operations);
            public override void OperationCompleted() => Interlocked.Decrement(ref Operations);
            public override SynchronizationContext CreateCopy() => this;

            public void Run()
            {
                SetSynchronizationContext(this);
                foreach (var work in Queue.GetConsumingEnumerable())
                {
                    Busy = true;
                    try { work(); }
                    catch (Exception e) { Report(e); }
                    finally { Busy = Queue.Count > 0; }
                }
            }
        }

        static readonly object Gate = new object();
        static LoopContext _context;
        static Thread _thread;
        static int _generation;

        /// <summary>Unhandled exceptions of work run on the loop (also written to stderr).</summary>
        public static List<Exception> Errors { get; } = new List<Exception>();

        public static SynchronizationContext Context { get { Start(); return _context; } }

        public static bool IsMainThread => Thread.CurrentThread == _thread;

        static void Report(Exception e)
        {
            lock (Errors) Errors.Add(e);
            Console.Error.WriteLine("Unhandled exception on the main loop: " + e);
        }

        public static void Start()
        {
            lock (Gate)
            {
                if (_thread != null) return;
                _context = new LoopContext();
                _thread = new Thread(_context.Run) { IsBackground = true, Name = "Xamarin.Forms main loop" };
                _thread.Start();
            }
        }

        public static void Post(Action action)
        {
            Start();
            _context.Queue.Add(action);
        }

        /// <summary>Runs the action on the loop and waits for it; its exception is rethrown here.</summary>
        public static void Invoke(Action action)
        {
            if (IsMainThread) { action(); return; }
            Start();
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                _context.Queue.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
        }

        public static T Invoke<T>(Func<T> func)
        {
            T result = default(T);
            Invoke(() => { result = func(); });
            return result;
        }

        /// <summary>Calls the callback on the loop after each interval while it returns true.</summary>
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Start();
            var generation = _generation;
            Interlocked.Increment(ref _context.Timers);
            Timer timer = null;
            timer = new Timer(_ => Post(() =>
            {
                if (generation != _generation) { timer.Dispose(); return; }
                bool again = false;
                try { again = callback(); }
                finally
                {
                    if (again) timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else { timer.Dispose(); Interlocked.Decrement(ref _context.Timers); }
                }
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>True when nothing is queued or running, no async void operation is outstanding and no timer is pending.</summary>
        public static bool IsIdle => _context == null || (_context.Queue.Count == 0 && !_context.Busy && Volatile.Read(ref _context.Operations) <= 0 && Volatile.Read(ref _context.Timers) <= 0);

        /// <summary>Waits until the loop has been idle for a short quiet period; false when the timeout passes first.</summary>
        public static bool WaitIdle(TimeSpan timeout)
        {
            if (IsMainThread) throw new InvalidOperationException("WaitIdle would wait for itself on the main loop");
            Start();
            var clock = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            while (clock.Elapsed < timeout)
            {
                if (!IsIdle) quiet.Restart();
                else if (quiet.ElapsedMilliseconds >= 50) return true;
                Thread.Sleep(5);
            }
            return false;
        }

        /// <summary>Between two app runs in one process: drops queued work, pending timers and the count of outstanding async operations, and clears Errors.</summary>
        public static void Reset()
        {
            Start();
            Interlocked.Increment(ref _generation);
            while (_context.Queue.TryTake(out _)) { }
            Volatile.Write(ref _context.Operations, 0);
            Volatile.Write(ref _context.Timers, 0);
            lock (Errors) Errors.Clear();
        }
    }
}
