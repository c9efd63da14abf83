// Stands in for Android's main looper: one UI thread whose SynchronizationContext runs the posted work and knows when the app is idle.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace AndroidPlatform
{
    /// <summary>
    /// Runs posted callbacks one at a time, in order, on a background thread named "UI" that the
    /// constructor starts, whereas Android's main looper runs on the app's main thread. It also
    /// counts queued work, async void handlers, timers, dialogs and the HTTP requests that
    /// HttpWatch reports, so WaitIdle can tell when the app is quiet. An exception from posted work
    /// goes to Error and the loop keeps running, while on Android an uncaught exception on the main
    /// thread ends the app. Stop ends this loop, unlike Android's main looper, which refuses to
    /// quit.
    /// </summary>
    sealed class UiLoop : SynchronizationContext
    {
        // How long the loop must stay quiet before it counts as idle (covers awaits it cannot see).
        const int Grace = 50;

        readonly object gate = new object();
        readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
        readonly Thread thread;
        int operations, requests, timers, dialogs;
        bool busy, stopped;
        long lastWork;

        public UiLoop()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public static UiLoop Main { get; set; }

        // The loop whose UI code started the work running now; it flows into awaits and tasks started from there.
        public static AsyncLocal<UiLoop> Owner { get; } = new AsyncLocal<UiLoop>();

        public Action AfterWork { get; set; }

        public Action<Exception> Error { get; set; }

        public bool IsUiThread => Thread.CurrentThread == thread;

        public override SynchronizationContext CreateCopy() => this;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (gate)
            {
                queue.Enqueue((d, state));
                Monitor.PulseAll(gate);
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsUiThread)
            {
                d(state);
                return;
            }
            if (stopped)
            {
                throw new InvalidOperationException("The UI loop has stopped.");
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                }, null);
                done.Wait();
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        // Called by the builders of async void methods: the app's handlers are running until completed.
        public override void OperationStarted() => Count(ref operations, 1);

        public override void OperationCompleted() => Count(ref operations, -1);

        public void DialogShown(int by) => Count(ref dialogs, by);

        public void RequestChanged(int by) => Count(ref requests, by);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Count(ref timers, 1);
            Task.Delay(interval).ContinueWith(_ => Post(__ =>
            {
                Count(ref timers, -1);
                if (callback())
                {
                    StartTimer(interval, callback);
                }
            }, null));
        }

        /// <summary>
        /// Waits until no work is queued or running, no timer or HTTP request of the UI is pending, and every
        /// async handler still running waits for a dialog. False when the timeout passed first.
        /// </summary>
        public bool WaitIdle(TimeSpan timeout)
        {
            if (IsUiThread)
            {
                throw new InvalidOperationException("WaitIdle cannot run on the UI thread.");
            }
            var end = Environment.TickCount64 + (long)timeout.TotalMilliseconds;
            lock (gate)
            {
                while (true)
                {
                    var now = Environment.TickCount64;
                    var pending = queue.Count > 0 || busy || requests > 0 || timers > 0 || operations > dialogs;
                    if (!pending && now - lastWork >= Grace || stopped)
                    {
                        return true;
                    }
                    if (now >= end)
                    {
                        return false;
                    }
                    Monitor.Wait(gate, (int)Math.Min(end - now, pending ? 1000 : Grace - (now - lastWork)));
                }
            }
        }

        public void Stop()
        {
            lock (gate)
            {
                stopped = true;
                Monitor.PulseAll(gate);
            }
        }

        void Count(ref int counter, int by)
        {
            lock (gate)
            {
                counter += by;
                lastWork = Environment.TickCount64;
                Monitor.PulseAll(gate);
            }
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            Owner.Value = this;
            while (true)
            {
                (SendOrPostCallback d, object state) work;
                lock (gate)
                {
                    while (queue.Count == 0 && !stopped)
                    {
                        Monitor.Wait(gate);
                    }
                    if (stopped)
                    {
                        return;
                    }
                    work = queue.Dequeue();
                    busy = true;
                }
                Run(() => work.d(work.state));
                Run(AfterWork);
                lock (gate)
                {
                    busy = false;
                    lastWork = Environment.TickCount64;
                    Monitor.PulseAll(gate);
                }
            }
        }

        void Run(Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception e)
            {
                Error?.Invoke(e);
            }
        }
    }

    // Counts the HTTP requests that the UI's code started and that have not answered yet, except the SignalR
    // client's, which stay open while connected.
    sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static readonly ConcurrentDictionary<Guid, UiLoop> inFlight = new ConcurrentDictionary<Guid, UiLoop>();
        static int started;

        public static void Start()
        {
            if (Interlocked.Exchange(ref started, 1) == 0)
            {
                DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
            }
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                listener.Subscribe(this, name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
            }
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            var id = (Guid)e.Value.GetType().GetProperty("LoggingRequestId").GetValue(e.Value);
            var request = e.Value.GetType().GetProperty("Request")?.GetValue(e.Value) as HttpRequestMessage;
            var loop = UiLoop.Owner.Value;
            if (e.Key == "System.Net.Http.Request" && loop != null && request?.RequestUri.AbsolutePath.Contains("/signalr", StringComparison.OrdinalIgnoreCase) == false)
            {
                inFlight[id] = loop;
                loop.RequestChanged(1);
            }
            else if (e.Key == "System.Net.Http.Response" && inFlight.TryRemove(id, out var owner))
            {
                owner.RequestChanged(-1);
            }
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
