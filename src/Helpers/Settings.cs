/*
 * Thin wrapper over Xamarin.Essentials Preferences that stores string values by key.
 */
using Xamarin.Essentials;

namespace ZalvoLio.Helpers
{
    public static class Settings
    {
        
        public static void SetPreference(string key, string value)
        {
            Preferences.Set(key, value);
        }

        /// <summary>
        /// Missing keys return a sentinel default rather than null. Sync.ValidateCredentials
        /// compares against the general default to detect an unset PushRouteId.
        /// </summary>
        public static string GetPreference(string key)
        {
            if (key == "PushId")
            {
                return Preferences.Get(key, "XXX");
            }
            return Preferences.Get(key, "!!!xxx!!!");
        }

        public static void RemovePreference(string key)
        {
            Preferences.Remove(key);
        }
    }
}
