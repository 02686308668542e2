// Stand-in for the phone's platform under Xamarin.Forms (Device.PlatformServices): one main thread that
// runs queued work, timers on the phone's clock, named sizes, system resources.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public class PhonePlatform : IPlatformServices, ISystemResourcesProvider
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly List<(TimeSpan due, TimeSpan interval, Func<bool> callback)> timers = new List<(TimeSpan, TimeSpan, Func<bool>)>();
        readonly Thread mainThread = Thread.CurrentThread;

        public PhonePlatform(string runtimePlatform)
        {
            RuntimePlatform = runtimePlatform;
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext(this));
        }

        /// <summary>The phone's clock: it moves on with `wait`.</summary>
        public TimeSpan Clock { get; private set; }

        public string RuntimePlatform { get; }

        public bool IsInvokeRequired => Thread.CurrentThread != mainThread;

        /// <summary>
        /// Always Light here, where a device reports the user's system theme.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => queue.Add(action);

        /// <summary>Runs queued main-thread work until none has come for a short while.</summary>
        public void RunPending(int quietMilliseconds = 100)
        {
            while (queue.TryTake(out var action, quietMilliseconds))
                Run(action);
        }

        /// <summary>Lets the given time pass: main-thread work runs, timers due in it fire.</summary>
        public void Wait(TimeSpan span)
        {
            var end = Clock + span;
            var realEnd = DateTime.UtcNow + TimeSpan.FromTicks(Math.Min(span.Ticks, TimeSpan.FromSeconds(5).Ticks));
            while (DateTime.UtcNow < realEnd)
            {
                if (queue.TryTake(out var action, 20))
                    Run(action);
            }
            while (true)
            {
                var next = timers.Where(t => t.due <= end).OrderBy(t => t.due).FirstOrDefault();
                if (next.callback == null)
                    break;
                timers.Remove(next);
                Clock = next.due;
                if (next.callback())
                    timers.Add((Clock + next.interval, next.interval, next.callback));
                RunPending();
            }
            Clock = end;
            RunPending();
        }

        public int PendingTimers => timers.Count;

        /// <summary>An exception that escapes the app's main-thread work is reported, and the phone goes on.</summary>
        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("[unhandled] " + ex.GetType().Name + ": " + ex.Message);
            }
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            // Timers fire only when Wait moves the virtual Clock past their due time, not after
            // real time as on a device, and a timer joins the list only once its queued add has
            // run.
            BeginInvokeOnMainThread(() => timers.Add((Clock + interval, interval, callback)));
        }

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
                return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => Console.WriteLine("(opens " + uri + ")");

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>
        /// Every view measures as a fixed 100 by 20, whatever its content and constraints, where a
        /// device measures the native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));

        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        class PhoneTicker : Ticker
        {
            /// <summary>
            /// Enabling and disabling do nothing here, so this ticker never ticks and Xamarin.Forms
            /// animations driven by it do not advance, unlike on a device.
            /// </summary>
            protected override void EnableTimer() { }

            protected override void DisableTimer() { }
        }

        class MainThreadContext : SynchronizationContext
        {
            readonly PhonePlatform platform;

            public MainThreadContext(PhonePlatform platform) { this.platform = platform; }

            public override void Post(SendOrPostCallback d, object state) => platform.BeginInvokeOnMainThread(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
