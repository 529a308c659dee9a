// Stand-in for Android's main looper: the one UI thread of the phone. Work is posted to it, and
// it counts the async operations still running on it, so that one can tell when the app is idle.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback callback, object state)> queue = new();
        readonly Thread thread;
        int operations;
        volatile bool busy;

        public static Looper MainLooper { get; private set; }

        /// <summary>Runs after every piece of work on the UI thread.</summary>
        public event Action AfterWork;

        /// <summary>What the UI thread did last, for the idle check.</summary>
        public DateTime LastWork { get; private set; } = DateTime.UtcNow;

        Looper()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
        }

        public static Looper PrepareMainLooper()
        {
            MainLooper = new Looper();
            MainLooper.thread.Start();
            return MainLooper;
        }

        public bool IsCurrentThread => Thread.CurrentThread == thread;

        /// <summary>No work is queued or running.</summary>
        public bool IsQuiet => queue.Count == 0 && !busy;

        /// <summary>Quiet, and no async operation started on the UI thread is still running.</summary>
        public bool IsIdle => IsQuiet && Volatile.Read(ref operations) == 0;

        public override void Post(SendOrPostCallback d, object state)
        {
            if (!queue.IsAddingCompleted)
                queue.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrentThread)
            {
                d(state);
                return;
            }
            Exception failure = null;
            using var done = new ManualResetEventSlim();
            Post(_ =>
            {
                try { d(state); }
                catch (Exception e) { failure = e; }
                finally { done.Set(); }
            }, null);
            done.Wait();
            if (failure != null)
                throw new InvalidOperationException(failure.Message, failure);
        }

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        public void Quit() => queue.CompleteAdding();

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in queue.GetConsumingEnumerable())
            {
                busy = true;
                try
                {
                    callback(state);
                    AfterWork?.Invoke();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("[crash] " + e);
                }
                LastWork = DateTime.UtcNow;
                busy = false;
            }
        }
    }
}
