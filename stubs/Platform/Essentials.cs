// Stand-in for Xamarin.Essentials on the stand-in phone: the members the app calls. The served package
// throws for Preferences, Connectivity and DeviceDisplay off a phone; Location.CalculateDistance hands on
// to it.
extern alias RealEssentials;
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public enum DistanceUnits { Kilometers, Miles }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public class Location
    {
        public static double CalculateDistance(double latitudeStart, double longitudeStart, double latitudeEnd, double longitudeEnd, DistanceUnits units)
        {
            return RealEssentials::Xamarin.Essentials.Location.CalculateDistance(latitudeStart, longitudeStart, latitudeEnd, longitudeEnd,
                (RealEssentials::Xamarin.Essentials.DistanceUnits)(int)units);
        }
    }

    /// <summary>The phone's network; the stand-in phone switches it.</summary>
    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public static class DeviceDisplay
    {
        public static bool KeepScreenOn { get; set; }
    }

    /// <summary>Key/value preferences kept in a file in the user's local data folder.</summary>
    public static class Preferences
    {
        static readonly object gate = new object();

        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "preferences.json");

        static Dictionary<string, string> Load()
        {
            return File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        public static string Get(string key, string defaultValue)
        {
            lock (gate)
                return Load().TryGetValue(key, out var value) ? value : defaultValue;
        }

        /// <summary>As on the phone, a null value removes the key.</summary>
        public static void Set(string key, string value)
        {
            lock (gate)
            {
                var all = Load();
                if (value == null)
                    all.Remove(key);
                else
                    all[key] = value;
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(all));
            }
        }

        public static void Remove(string key) => Set(key, null);
    }
}

namespace Xamarin.Essentials
{
    /// <summary>The device's model and system version; the stand-in phone sets them.</summary>
    public static class DeviceInfo
    {
        public static string Model { get; set; } = "Stand-in phone";

        public static string VersionString { get; set; } = "1.0";
    }

    /// <summary>The installed app's version; the stand-in phone sets it.</summary>
    public static class AppInfo
    {
        public static string VersionString { get; set; } = "1.0";

        public static string BuildString { get; set; } = "1";
    }
}
