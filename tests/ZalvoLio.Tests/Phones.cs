using System;
using System.IO;
using Phone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalvoLio.Tests
{
    /// <summary>Starts the app on a fresh stand-in phone, as the README's start command does.</summary>
    public static class Phones
    {
        public static PhoneHost Start(params string[] args)
        {
            var data = Path.Combine(Path.GetTempPath(), "zalvolio-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            var phone = new PhoneHost(args);
            phone.Start();
            return phone;
        }
    }
}
