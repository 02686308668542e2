using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using HdApi;
using Microsoft.AspNetCore.Builder;
using Phone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalvoLio.Tests
{
    /// <summary>Starts the app on a stand-in phone, as the README's start command does.</summary>
    public static class Phones
    {
        // The app's static state as a freshly started process has it.
        static readonly Dictionary<FieldInfo, object> fresh = typeof(App).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(f => !f.IsInitOnly && !f.IsLiteral).ToDictionary(f => f, f => f.GetValue(null));

        public static string NewDataFolder()
        {
            var data = Path.Combine(Path.GetTempPath(), "zalvolio-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            return data;
        }

        /// <summary>Starts the phone whose data lives in the given folder (a new one when null).</summary>
        public static PhoneHost StartIn(string data, params string[] args)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data ?? NewDataFolder());
            foreach (var field in fresh)
                field.Key.SetValue(null, field.Value);
            var phone = new PhoneHost(args);
            phone.Start();
            return phone;
        }

        public static PhoneHost Start(params string[] args) => StartIn(null, args);

        /// <summary>Lets the phone's time pass until the condition holds (at most 15 seconds).</summary>
        public static string Until(this PhoneHost phone, Func<string, bool> condition)
        {
            var screen = phone.Show();
            for (var i = 0; i < 75 && !condition(screen); i++)
                screen = phone.Execute("wait 0.2");
            Assert.True(condition(screen), screen);
            return screen;
        }

        /// <summary>Activates a fresh phone against the service and waits for today's deliveries.</summary>
        public static PhoneHost Activate(Service service, string group = "demo", string user = "news", string data = null, string platform = "--android", string password = "test")
        {
            var phone = StartIn(data, service.Preferences(platform));
            phone.Execute("ok");
            phone.Execute("type GroupId " + group);
            phone.Execute("type UserId " + user);
            phone.Execute("type Password " + password);
            phone.Execute("tap Login");
            phone.Until(s => s.Contains("== Today =="));
            return phone;
        }
    }

    /// <summary>The company's web service stand-in, on a loopback port of its own.</summary>
    public sealed class Service : IDisposable
    {
        readonly WebApplication app;

        public Service()
        {
            app = Server.Build(new[] { "--urls", "http://127.0.0.1:0" }, Store);
            System.Threading.Tasks.Task.Run(() => app.StartAsync()).Wait();
            Address = app.Urls.First();
        }

        public Store Store { get; } = Store.Load();

        public string Address { get; }

        public string[] Preferences(params string[] more) =>
            new[] { "EndPointService=" + Address, "RouteOptimizerService=" + Address, "OfflineMapPortal=" + Address }.Concat(more).ToArray();

        // Off the phone's main thread, whose queue nobody runs meanwhile.
        public void Dispose() => System.Threading.Tasks.Task.Run(() => app.StopAsync()).Wait();
    }
}
